// Stand-in for Microsoft.Maui.Essentials' DeviceInfo and DeviceDisplay: the values of the machine the app runs on.
using System.Runtime.InteropServices;

namespace Microsoft.Maui.Devices;

public readonly struct DevicePlatform : IEquatable<DevicePlatform>
{
    readonly string _platform;

    DevicePlatform(string platform) => _platform = platform;

    public static DevicePlatform Android { get; } = new("Android");

    public static DevicePlatform Create(string platform) => new(platform);

    public bool Equals(DevicePlatform other) => string.Equals(_platform, other._platform, StringComparison.Ordinal);
    public override bool Equals(object? obj) => obj is DevicePlatform other && Equals(other);
    public override int GetHashCode() => _platform?.GetHashCode() ?? 0;
    public override string ToString() => _platform ?? string.Empty;
    public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
    public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
}

public enum DeviceType
{
    Unknown,
    Physical,
    Virtual
}

public interface IDeviceInfo
{
    string Model { get; }
    string Manufacturer { get; }
    string Name { get; }
    DevicePlatform Platform { get; }
    DeviceType DeviceType { get; }
}

public static class DeviceInfo
{
    public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

    public static DevicePlatform Platform => Current.Platform;
}

class DeviceInfoImplementation : IDeviceInfo
{
    // the firmware's own description of this machine, where the OS publishes it (Linux)
    static string Dmi(string name)
    {
        try { return File.ReadAllText($"/sys/class/dmi/id/{name}").Trim(); }
        catch (Exception) { return string.Empty; }
    }

    public string Model => Dmi("product_name") is { Length: > 0 } model ? model : RuntimeInformation.OSDescription;
    public string Manufacturer => Dmi("sys_vendor");
    public string Name => Environment.MachineName;
    /// <summary>
    /// This is never Android here. On Linux it gives "Linux", so comparing it with
    /// DevicePlatform.Android is false, unlike MAUI on an Android device.
    /// </summary>
    public DevicePlatform Platform => DevicePlatform.Create(OperatingSystem.IsLinux() ? "Linux" : OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "macOS" : "Unknown");
    /// <summary>
    /// This is always Unknown here, where MAUI reports Physical or Virtual.
    /// </summary>
    public DeviceType DeviceType => DeviceType.Unknown;
}

public enum DisplayOrientation
{
    Unknown,
    Portrait,
    Landscape
}

/// <summary>The device's screen. The app runs headless behind a browser, so nothing about it is known (all zero).</summary>
public readonly record struct DisplayInfo(double Width, double Height, double Density, DisplayOrientation Orientation, float RefreshRate);

public interface IDeviceDisplay
{
    DisplayInfo MainDisplayInfo { get; }
}

public static class DeviceDisplay
{
    public static IDeviceDisplay Current { get; } = new DeviceDisplayImplementation();
}

class DeviceDisplayImplementation : IDeviceDisplay
{
    public DisplayInfo MainDisplayInfo => default;
}
