/*
 * Rejection of an unassign attempt, adding a single Reason string to BaseEvent.
 */
namespace Qualavo.Events.Assign;

public class UnassignAttemptRejectEvent : BaseEvent
{
    public string Reason { get; set; }
}
