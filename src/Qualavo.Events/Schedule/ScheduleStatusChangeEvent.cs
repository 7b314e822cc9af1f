/*
 * Records a schedule's UUID with its current and previous status as plain strings.
 */
namespace Qualavo.Events.Schedule;

public class ScheduleStatusChangeEvent : BaseEvent
{
    public Guid ScheduleUuid { get; set; }
    public string ScheduleStatus { get; set; }
    public string PreviousScheduleStatus { get; set; }
}
