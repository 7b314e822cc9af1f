/*
 * Rejection of an assignment attempt, carrying only a free-text Reason string.
 */
namespace Qualavo.Events.Assign;

public class AssignAttemptRejectEvent : BaseEvent
{
    public string Reason { get; set; }
}
