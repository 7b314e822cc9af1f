// Stand-in for Telerik UI for Blazor (Telerik.DataSource.Extensions): the string extension the app calls.
namespace Telerik.DataSource.Extensions;

public static class StringExtensions
{
    public static bool HasValue(this string? value) => !string.IsNullOrEmpty(value);
}
