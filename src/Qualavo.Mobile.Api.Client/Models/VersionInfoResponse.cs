/*
 * Holds the supported versions and a map of deprecated versions whose dates may be null.
 */
using System.Text.Json.Serialization;

namespace Qualavo.Mobile.Api.Client.Models;

public class VersionInfoResponse
{
    public HashSet<string> SupportedVersions { get; set; }
    public Dictionary<string, DateOnly?> DeprecatedVersions { get; set; }
}
