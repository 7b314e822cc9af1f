/*
 * Four tag icon states: incomplete, skipped, completed and partial completion.
 */
namespace Qualavo.Mobile.Shared.Icons.Tags;

public enum TagIconType
{
    Incomplete,
    Skipped,
    Completed,
    PartialCompletion,
}
