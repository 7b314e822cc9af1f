// Stand-in for Microsoft.Maui.Essentials' Connectivity: the network state is the one set through
// Qualavo.Stubs.Maui.DeviceState (this machine's own interfaces give the connection profiles).
using System.Net.NetworkInformation;

namespace Microsoft.Maui.Networking;

public enum NetworkAccess
{
    Unknown,
    None,
    Local,
    ConstrainedInternet,
    Internet
}

public enum ConnectionProfile
{
    Unknown,
    Bluetooth,
    Cellular,
    Ethernet,
    WiFi
}

public class ConnectivityChangedEventArgs(NetworkAccess access) : EventArgs
{
    public NetworkAccess NetworkAccess { get; } = access;
}

public interface IConnectivity
{
    IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    NetworkAccess NetworkAccess { get; }
    event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}

public static class Connectivity
{
    public static IConnectivity Current { get; } = new ConnectivityImplementation();
}

class ConnectivityImplementation : IConnectivity
{
    public NetworkAccess NetworkAccess => Qualavo.Stubs.Maui.DeviceState.NetworkAccess;

    /// <summary>
    /// Taken from this machine's active non-loopback interfaces, not the phone's radios, and empty
    /// whenever the access set is None.
    /// </summary>
    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        NetworkAccess == NetworkAccess.None
            ? []
            : NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.NetworkInterfaceType switch
                {
                    NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
                    NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT => ConnectionProfile.Ethernet,
                    NetworkInterfaceType.Wman or NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 => ConnectionProfile.Cellular,
                    _ => ConnectionProfile.Unknown
                })
                .Distinct()
                .ToList();

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    /// <summary>
    /// Raised only by DeviceState setting a new access; interface changes on this machine raise
    /// nothing.
    /// </summary>
    internal void RaiseConnectivityChanged() =>
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess));
}
