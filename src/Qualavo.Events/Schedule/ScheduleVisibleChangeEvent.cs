/*
 * Carries a nullable external-visibility flag, so null means no value was given.
 */
namespace Qualavo.Events.Schedule;

public class ScheduleVisibleChangeEvent : BaseEvent
{
    public bool? IsExternallyVisible { get; set; }
}
