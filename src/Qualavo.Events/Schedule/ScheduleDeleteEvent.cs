/*
 * Marker event with only the inherited base event fields.
 */
namespace Qualavo.Events.Schedule;

public class ScheduleDeleteEvent : BaseEvent
{
}
