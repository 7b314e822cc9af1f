/*
 * Maps each deprecated version string to a non-nullable deprecation date.
 */
using System.Text.Json.Serialization;

namespace Qualavo.Mobile.Api.Client.Models;

public class VersionInfoDeprecatedResponse
{
    public Dictionary<string, DateOnly> DeprecatedVersions { get; set; }
}
