using Qualavo.Common.Enumerations;

namespace Qualavo.Events.Schedule;

public class ScheduleNoteChangeDetailedEvent : ScheduleNoteChangeEvent
{
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<ExternalSystem> WorkOrderExternalIntegrations { get; set; } = new();

    /// <summary>
    /// Flag that determines whether the note should be synced to our third party system.
    /// </summary>
    public bool PublishToExternalSystem { get; set; }

    public bool IsPublic { get; set; }

    public string Text { get; set; }

    /// <summary>
    /// The base constructor runs first and has already cleared Uuid, so a producer has to assign
    /// Uuid after construction.
    /// </summary>
    public ScheduleNoteChangeDetailedEvent()
    {
        Uuid = Guid.Empty; // Ensure default isn't used again.
    }
        
    public DateTime CreateDateUtc { get; set; }
    public string CreateBy { get; set; }
    public DateTime ScheduleEndDateUtc { get; set; }
    public DateTime ScheduleStartDateUtc { get; set; }
}
