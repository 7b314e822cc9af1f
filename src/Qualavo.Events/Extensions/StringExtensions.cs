/*
 * Converts PascalCase text to lowercase dash-separated form, so "GuardTour" becomes "guard-tour".
 */
namespace Qualavo.Events.Extensions;

public static class StringExtensions
{
    public static string ToDashCase(this string input)
    {
        return string.Concat(input.Select((x, i) => i > 0 && char.IsUpper(x) ? $"-{x}" : x.ToString())).ToLower();
    }
}
