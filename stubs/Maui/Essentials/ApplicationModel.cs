// Stand-in for Microsoft.Maui.Essentials' ApplicationModel: Permissions (all granted, as on a device where the
// guard allowed them), PermissionException, MainThread and AppInfo (read from the running program).
using System.Globalization;
using System.Reflection;

namespace Microsoft.Maui.ApplicationModel;

public enum PermissionStatus
{
    Unknown,
    Denied,
    Disabled,
    Granted,
    Restricted
}

public class PermissionException(string message) : UnauthorizedAccessException(message);

public static class Permissions
{
    public abstract class BasePermission
    {
        public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
        public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        public virtual bool ShouldShowRationale() => false;
    }

    public class LocationWhenInUse : BasePermission;

    public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().CheckStatusAsync();

    public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().RequestAsync();

    public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().ShouldShowRationale();
}

public static class MainThread
{
    /// <summary>The "main thread" is the synchronization context the host set in DeviceState.MainThreadContext (none: every thread).</summary>
    public static bool IsMainThread =>
        Qualavo.Stubs.Maui.DeviceState.MainThreadContext is not { } context || SynchronizationContext.Current == context;

    public static void BeginInvokeOnMainThread(Action action)
    {
        if (IsMainThread)
            action();
        else
            Qualavo.Stubs.Maui.DeviceState.MainThreadContext!.Post(_ => action(), null);
    }
}

public enum AppTheme
{
    Unspecified,
    Light,
    Dark
}

public enum LayoutDirection
{
    Unknown,
    LeftToRight,
    RightToLeft
}

public interface IAppInfo
{
    string Name { get; }
    string VersionString { get; }
    LayoutDirection RequestedLayoutDirection { get; }
    AppTheme RequestedTheme { get; }
}

public static class AppInfo
{
    public static IAppInfo Current { get; } = new AppInfoImplementation();
}

class AppInfoImplementation : IAppInfo
{
    static Assembly App => Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly;

    public string Name => App.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? App.GetName().Name!;

    /// <summary>
    /// The informational version is cut at '+', so "2.1.0+abc" gives "2.1.0". On a device, MAUI
    /// gives the version name from the app's package instead.
    /// </summary>
    public string VersionString =>
        App.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
        ?? App.GetName().Version!.ToString();

    public LayoutDirection RequestedLayoutDirection =>
        CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? LayoutDirection.RightToLeft : LayoutDirection.LeftToRight;

    /// <summary>
    /// This is always Unspecified here, where MAUI reports the system's Light or Dark theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Unspecified;
}
