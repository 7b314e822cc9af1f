/*
 * Rejection of a drop-assignment attempt, adding just a Reason string to BaseEvent.
 */
namespace Qualavo.Events.Assign;

public class DropAssignAttemptRejectEvent : BaseEvent
{
    public string Reason { get; set; }
}
