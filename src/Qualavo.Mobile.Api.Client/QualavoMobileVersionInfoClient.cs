/*
 * Fetches API and app version information from the mobile base URL. It uses an HTTP client made by
 * the injected factory, which is disposed along with this object. The API call reads supported and
 * deprecated versions from comma-separated response headers and deprecation dates from the JSON
 * body. It then joins the two so each deprecated version maps to its date or to null. The app call
 * returns the body's version-to-date map, or an empty map when the body deserializes to null. Both
 * calls send the configured api-version header and throw a plain Exception on a non-success
 * status.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Versioning;
using Qualavo.Mobile.Api.Shared;
using System.Net.Http.Json;

#nullable disable
namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileVersionInfoClient : IQualavoMobileVersionInfoClient, IDisposable
{
    private readonly IQualavoHttpClient _httpClient;
    private readonly QualavoMobileSettings _settings;

    public QualavoMobileVersionInfoClient(QualavoMobileSettings settings, Func<IQualavoHttpClient> httpClientFactory)
    {
        _settings = settings;
        // The factory runs only once, so this instance owns a single client for its whole
        // lifetime.
        _httpClient = httpClientFactory();
    }

    public async Task<VersionInfoResponse> GetMobileApiDeprecatedVersions()
    {
        // TrimEnd prevents a double slash when MobileBaseUrl ends with '/'.
        using var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{_settings.MobileBaseUrl.TrimEnd('/')}/version-info");
        requestMessage.Headers.Add("api-version", _settings.ApiVersion);

        using var versionInfoResponse = await _httpClient.SendAsync(requestMessage);

        // The supported-versions header is required. The deprecated-versions header may be
        // missing; in that case deprecatedVersions stays null and the result's deprecated map is
        // empty.
        if (!versionInfoResponse.IsSuccessStatusCode || !versionInfoResponse.Headers.Contains("api-supported-versions"))
        {
            throw new Exception("Failed to get version info");
        }

        versionInfoResponse.Headers.TryGetValues("api-supported-versions", out var supportedVersions);
        versionInfoResponse.Headers.TryGetValues("api-deprecated-versions", out var deprecatedVersions);

        var supportedDeprecatedVersions = await versionInfoResponse.Content.ReadAsStringAsync();
        Dictionary<string, DateOnly> deprecatedVersionExpiration;

        try
        {
            deprecatedVersionExpiration = JsonConvert.DeserializeObject<Dictionary<string, DateOnly>>(supportedDeprecatedVersions);
        }
        catch
        {
            //fallback if single version was returned and not a dictionary
            var fallBackVersionExpiration = JsonConvert.DeserializeObject<HashSet<KeyValuePair<string, DateOnly>>>(supportedDeprecatedVersions);
            // If this second parse also fails, its exception propagates to the caller. A null
            // result leaves expirations null, so every deprecated version maps to null.
            deprecatedVersionExpiration = fallBackVersionExpiration?.ToDictionary();
        }

        return new VersionInfoResponse
        {
            SupportedVersions = FormatVersions(supportedVersions),
            DeprecatedVersions = AggregateDeprecatedVersionInfo(FormatVersions(deprecatedVersions), deprecatedVersionExpiration)
        };
    }

    public async Task<VersionInfoDeprecatedResponse> GetAppDeprecatedVersions()
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{_settings.MobileBaseUrl.TrimEnd('/')}/version-info/app");
        requestMessage.Headers.Add("api-version", _settings.ApiVersion);

        using var response = await _httpClient.SendAsync(requestMessage);

        if (!response.IsSuccessStatusCode)
        {
            throw new Exception("Failed to get version info");
        }

        return new VersionInfoDeprecatedResponse { DeprecatedVersions = JsonConvert.DeserializeObject<Dictionary<string, DateOnly>>(await response.Content.ReadAsStringAsync()) ?? [] };
    }

    private HashSet<string> FormatVersions(IEnumerable<string> rawVersions)
    {
        // Example: header values "1.0, 2.0" and "3.0" become the set {"1.0","2.0","3.0"}. A null
        // input returns null.
        return rawVersions?.SelectMany(s => s.Split(',')).Select(version => version.Trim()).ToHashSet();
    }

    private Dictionary<string, DateOnly?> AggregateDeprecatedVersionInfo(HashSet<string> versions, Dictionary<string, DateOnly> expirations)
    {
        if (versions is null) return [];

        // A version with no expiry entry maps to null. For example, versions {"1.0"} with
        // expirations {} give {"1.0": null}.
        return versions.Select(version => new
        {
            version,
            expiry = expirations?.TryGetValue(version, out var exp) ?? false ? exp : (DateOnly?)null
        }).ToDictionary(d => d.version, d => d.expiry);
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
