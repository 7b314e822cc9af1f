/*
 * Acceptance of an unassign attempt; carries only what BaseEvent itself defines.
 */
namespace Qualavo.Events.Assign;

public class UnassignAttemptAcceptEvent : BaseEvent
{
}
