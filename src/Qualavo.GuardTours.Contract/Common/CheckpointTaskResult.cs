/*
 * Result of one checkpoint task: its status, completion time, skip reason, comments and attached
 * files.
 */
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.Common;

public class CheckpointTaskResult
{
    public Guid TaskId { get; set; }
    public CheckpointTaskStatus Status { get; set; }
    public DateTime CompletionDateLocal { get; set; }
    public string SkipReason { get; set; }
    public string TaskComments { get; set; }

    /// <summary>
    /// Newtonsoft reads and writes this list under the JSON name checkpointTaskFileRequests, not
    /// under the property name.
    /// </summary>
    [JsonProperty("checkpointTaskFileRequests")]
    public List<CheckpointTaskResultFile> CheckpointTaskResultFiles { get; set; }
}
