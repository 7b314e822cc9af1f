/*
 * Outcome recorded at one checkpoint: check time, skip flag and reason, location, and each task's
 * result.
 */
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.Common;

public class CheckpointResult
{
    public Guid Id { get; set; }
    public DateTime CheckTimeLocal { get; set; }
    public bool IsSkipped { get; set; }
    public string SkipReason { get; set; }
    /// <summary>
    /// Starts as a new object so it is non-null by default, unlike TaskResults.
    /// </summary>
    public Location Location { get; set; } = new Location();
    public List<CheckpointTaskResult> TaskResults { get; set; }
}
