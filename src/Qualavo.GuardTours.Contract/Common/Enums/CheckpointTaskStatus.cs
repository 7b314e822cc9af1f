/*
 * Per-task outcome state, where None is the zero value a new task result starts with.
 */
namespace Qualavo.GuardTours.Contract.Common.Enums;

public enum CheckpointTaskStatus
{
    None,
    Completed,
    Skipped,
}
