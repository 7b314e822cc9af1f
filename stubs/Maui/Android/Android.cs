// Stand-in for the Android platform APIs (Mono.Android) that the app's PlatformInfoService calls: the application
// context, the running app's package info (its version read from the entry assembly, as the AppInfo stand-in reads
// it) and the ANDROID_ID secure setting (a stable id of this machine).
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Android.App
{
    public class Application
    {
        public static Android.Content.Context Context { get; } = new();
    }
}

namespace Android.Content
{
    /// <summary>The app's context: the running program is the installed app.</summary>
    public class Context
    {
        internal static Assembly App => Assembly.GetEntryAssembly() ?? typeof(Context).Assembly;

        public PM.PackageManager? PackageManager { get; } = new();
        public string? PackageName => App.GetName().Name;
        public ContentResolver? ContentResolver { get; } = new();
    }

    /// <summary>The device's content providers; the settings read through it are in <see cref="Provider.Settings"/>.</summary>
    public class ContentResolver;
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string? VersionName { get; init; }
        public long LongVersionCode { get; init; }
    }

    public class PackageManager
    {
        /// <summary>The running app's package: version name as AppInfo gives it, version code the assembly version's build number.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => new()
        {
            VersionName = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString,
            LongVersionCode = Math.Max(0, Context.App.GetName().Version?.Build ?? 0)
        };
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            static readonly Lazy<string> DeviceId = new(ReadDeviceId);

            /// <summary>The value of a secure setting; null for one this device does not have.</summary>
            public static string? GetString(Android.Content.ContentResolver? resolver, string? name) => name == AndroidId ? DeviceId.Value : null;

            // As ANDROID_ID, 16 hex digits that stay the same for this app on this machine: the machine's own id
            // (systemd/D-Bus), hashed with the package name as machine-id(5) asks of app ids; where the machine has
            // none, an id made once and kept in the app's data folder.
            static string ReadDeviceId()
            {
                var machineId = new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }
                    .Where(File.Exists).Select(path => File.ReadAllText(path).Trim()).FirstOrDefault(id => id.Length > 0);
                if (machineId == null)
                {
                    var file = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, AndroidId);
                    if (!File.Exists(file))
                        File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    machineId = File.ReadAllText(file).Trim();
                }
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{machineId}:{Android.App.Application.Context.PackageName}"));
                return Convert.ToHexStringLower(hash, 0, 8);
            }
        }
    }
}
