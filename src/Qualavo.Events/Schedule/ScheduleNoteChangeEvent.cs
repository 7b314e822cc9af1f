/*
 * Identifies a changed note by note id and schedule id; the constructor explicitly sets Uuid to
 * Guid.Empty.
 */
namespace Qualavo.Events.Schedule;

public class ScheduleNoteChangeEvent : BaseEvent
{
    public ScheduleNoteChangeEvent()
    {
        Uuid = Guid.Empty; // Ensure default isn't used again.
    }
    
    public int NoteId { get; set; }
    public int ScheduleId { get; set; }
}
