/*
 * Supported version strings, and deprecated versions mapped to an optional date.
 */
namespace Qualavo.Mobile.Shared.Models;

public class VersionInfoResponse
{
    public HashSet<string> SupportedVersions { get; set; } = new();

    public Dictionary<string, DateOnly?> DeprecatedVersions { get; set; } = new();
}
