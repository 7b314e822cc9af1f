/*
 * Identifies a QA session by Guid and records when it started.
 */
namespace Qualavo.Mobile.Shared.Models;

public class QaSessionInfo
{
    public Guid SessionId { get; set; }
    public DateTime SessionStartedDate { get; set; }
}
