/*
 * Task outcome state; None is the zero default.
 */
namespace Qualavo.GuardTours.Contract.Model;

public enum CheckpointTaskStatus
{
    None,
    Completed,
    Skipped,
}
