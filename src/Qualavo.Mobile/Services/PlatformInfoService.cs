using Android.Content.PM;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Services;

/// <summary>
/// Implements platform information service for Android
/// </summary>
internal class PlatformInfoService : IPlatformInfoService
{
    // Cache the package info at construction time
    private readonly PackageInfo? _appInfo;

    /// <summary>
    /// Initializes a new instance of PlatformInfoService and caches platform information
    /// </summary>
    public PlatformInfoService()
    {
        // Package info is read once here, so version values stay fixed for the life of this
        // instance.
        var context = Android.App.Application.Context;

        // Cache the app info at construction
        _appInfo = context.PackageManager?.GetPackageInfo(context.PackageName!, 0);
    }

    /// <summary>
    /// Gets the platform type - returns Android for this implementation
    /// </summary>
    public PlatformType PlatformType => PlatformType.Android;

    /// <summary>
    /// Gets the application version number
    /// </summary>
    public string VersionNumber
    {
        get
        {
            // Get version from cached info
            return _appInfo?.VersionName ?? string.Empty;
        }
    }

    /// <summary>
    /// Gets the build number of the application
    /// </summary>
    public string? BuildNumber
    {
        // Missing package info yields "0", so this never returns null despite the nullable type.
        get
        {
            // Get version code from cached info
            return (_appInfo?.LongVersionCode ?? 0).ToString();
        }
    }

    /// <summary>
    /// Read on every access rather than cached; falls back to "Unknown" when the setting is null.
    /// </summary>
    public string DeviceId => Android.Provider.Settings.Secure.GetString(
        Android.App.Application.Context.ContentResolver,
        Android.Provider.Settings.Secure.AndroidId) ?? "Unknown";
}
