namespace Qualavo.Mobile.Shared;

/// <summary>
/// Any change to this text changes the skip reason recorded for checkpoints and tasks.
/// </summary>
public static class Constants
{
    /// <summary>
    /// The reason recorded for a checkpoint, and for each of its tasks, when the guard skips the checkpoint.
    /// </summary>
    public const string SystemOverrideText = "Checkpoint skipped";
}
