/*
 * Looks up which mobile API, guard tours API and app versions the servers have deprecated, and
 * when, so the app can learn its nearest expiry. Each lookup builds a short-lived version-info
 * client from a fresh settings object and disposes it after one call. That client points at the
 * configured base URL, or at the bootstrap URL when none is set yet. Each expiry method looks up
 * this build's own version in its deprecated map. GetNextApiExpirationDate runs all three, logs
 * and drops any that fail, and takes the earliest date.
 */
using Microsoft.Extensions.Logging;
using Qualavo.GuardTours.Versioning;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Versioning;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.Services;

public class ApiVersionService : IApiVersionService
{
    private readonly QualavoMobileSettings _mobileSettings;
    private readonly IPlatformInfoService _platformInfoService;
    private readonly Func<IQualavoHttpClient> _httpClientFactory;
    private readonly ILogger<ApiVersionService> _logger;

    /// <summary>
    /// These versions are sent as each request's api-version and also used as the key looked up in
    /// the deprecated map.
    /// </summary>
    private static string MobileApiVersion => QualavoMobileApiVersion.MobileAppVersion.ToString();
    private static string GuardApiVersion => QualavoGuardTourApiVersion.LatestApiVersion.ToString();

    public ApiVersionService(QualavoMobileSettings mobileSettings, IPlatformInfoService platformInfoService,
        Func<IQualavoHttpClient> httpClientFactory, ILogger<ApiVersionService> logger)
    {
        _mobileSettings = mobileSettings;
        _platformInfoService = platformInfoService;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    // Before provisioning (or a QA environment switch) the settings have no URLs yet: the bootstrap ones apply.
    private QualavoMobileVersionInfoClient MobileVersionInfoClient() =>
        VersionInfoClient(_mobileSettings.MobileBaseUrl, ServiceUrls.MobileBaseUrl, MobileApiVersion);

    /// <summary>
    /// Builds a separate settings object so the chosen URL and api-version apply to this client
    /// alone, leaving the shared _mobileSettings unchanged.
    /// </summary>
    private QualavoMobileVersionInfoClient VersionInfoClient(string baseUrl, string bootstrapUrl, string apiVersion) =>
        new(new QualavoMobileSettings { MobileBaseUrl = string.IsNullOrWhiteSpace(baseUrl) ? bootstrapUrl : baseUrl, ApiVersion = apiVersion },
            _httpClientFactory);

    public async Task<VersionInfoResponse> GuardApiVersions()
    {
        using var client = VersionInfoClient(_mobileSettings.GuardToursBaseUrl, ServiceUrls.GuardTourBaseUrl, GuardApiVersion);
        return Map(await client.GetMobileApiDeprecatedVersions());
    }

    public async Task<VersionInfoResponse> MobileApiVersions()
    {
        using var client = MobileVersionInfoClient();
        return Map(await client.GetMobileApiDeprecatedVersions());
    }

    public async Task<Dictionary<string, DateOnly>> MobileAppDeprecatedVersions()
    {
        using var client = MobileVersionInfoClient();
        return (await client.GetAppDeprecatedVersions()).DeprecatedVersions;
    }

    public async Task<DateTime?> GetGuardApiExpirationDate() => ExpirationDate((await GuardApiVersions()).DeprecatedVersions, GuardApiVersion);

    public async Task<DateTime?> GetMobileApiExpirationDate() => ExpirationDate((await MobileApiVersions()).DeprecatedVersions, MobileApiVersion);

    /// <summary>
    /// The app map holds non-nullable dates; they are widened to DateOnly? to fit ExpirationDate,
    /// and the installed app's version number is the key.
    /// </summary>
    public async Task<DateTime?> GetMobileAppExpirationDate() =>
        ExpirationDate((await MobileAppDeprecatedVersions()).ToDictionary(v => v.Key, v => (DateOnly?)v.Value), _platformInfoService.VersionNumber);

    /// <summary>
    /// The earliest deprecation date of the mobile API, guard tours API and app versions this app uses; null when none is deprecated.
    /// </summary>
    public async Task<DateTime?> GetNextApiExpirationDate()
    {
        // The three lookups run concurrently, and each is wrapped by Try so that one failing
        // source yields null instead of failing the whole result.
        var dates = await Task.WhenAll(Try(GetMobileApiExpirationDate), Try(GetGuardApiExpirationDate), Try(GetMobileAppExpirationDate));
        // Min over nullable dates skips nulls and returns null only when every lookup found
        // nothing: {null, day X, day Y} gives the earlier of X and Y.
        return dates.Min();
    }

    private async Task<DateTime?> Try(Func<Task<DateTime?>> getExpirationDate)
    {
        try
        {
            return await getExpirationDate();
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error getting version info.");
            return null;
        }
    }

    /// <summary>
    /// Null when the version is null, the map is null, the version is absent or its date is null;
    /// otherwise the deprecation day at midnight.
    /// </summary>
    private static DateTime? ExpirationDate(Dictionary<string, DateOnly?> deprecatedVersions, string version) =>
        version != null && deprecatedVersions?.TryGetValue(version, out var date) == true ? date?.ToDateTime(TimeOnly.MinValue) : null;

    private static VersionInfoResponse Map(Api.Client.Models.VersionInfoResponse response) => new()
    {
        SupportedVersions = response.SupportedVersions ?? new(),
        DeprecatedVersions = response.DeprecatedVersions ?? new()
    };
}
