/*
 * Abstract base that adds a schedule UUID to each punch event deriving from it.
 */
namespace Qualavo.Events.Punch;

public abstract class PunchEvent : BaseEvent
{
    public Guid ScheduleUuid { get; set; }
}
