/*
 * Drop-assignment attempt request; declares no members of its own beyond BaseEvent.
 */
namespace Qualavo.Events.Assign;

public class DropAssignAttemptEvent : BaseEvent
{
}
