/*
 * Marker event with no fields beyond those inherited from BaseEvent.
 */
namespace Qualavo.Events.Punch;

public class PunchAttemptAcceptEvent : BaseEvent
{
}
