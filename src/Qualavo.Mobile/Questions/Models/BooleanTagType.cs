/*
 * Enumerates the two ways a boolean tag can be presented: switch or checkbox.
 */
namespace Qualavo.Mobile.Questions.Models;

public enum BooleanTagType
{
    Switch,
    Checkbox,
}
