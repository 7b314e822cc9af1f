/*
 * Base event fields plus a free-text reason for a rejected punch attempt.
 */
namespace Qualavo.Events.Punch;

public class PunchAttemptRejectEvent : BaseEvent
{
    public string Reason { get; set; }
}
