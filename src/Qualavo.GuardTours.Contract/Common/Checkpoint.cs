/*
 * Describes one checkpoint on a tour route: how it is scanned, its display name and its task list.
 */
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.Common;

public class Checkpoint
{
    public Guid Id { get; set; }
    public CheckpointType Type { get; set; }
    public string Name { get; set; }
    public List<CheckpointTask> Tasks { get; set; }
}
