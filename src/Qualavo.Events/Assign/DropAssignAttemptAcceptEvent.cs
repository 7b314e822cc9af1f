/*
 * Acceptance of a drop-assignment attempt; adds nothing to BaseEvent's inherited fields.
 */
namespace Qualavo.Events.Assign;

public class DropAssignAttemptAcceptEvent : BaseEvent
{
}
