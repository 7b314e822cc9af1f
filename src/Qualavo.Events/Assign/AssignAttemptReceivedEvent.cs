/*
 * Marker event with no fields beyond those inherited from BaseEvent.
 */
namespace Qualavo.Events.Assign;

public class AssignAttemptReceivedEvent : BaseEvent
{
}
