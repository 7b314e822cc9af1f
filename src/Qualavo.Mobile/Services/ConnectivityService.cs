using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Services;

internal class ConnectivityService : IConnectivityService
{
    /// <summary>
    /// Raises ConnectivityChanged on every platform change, then ConnectivityRecovered only when
    /// access is Internet or ConstrainedInternet.
    /// </summary>
    public ConnectivityService()
    {
        // Called when the Connectivity.Current.ConnectivityChanged event is raised
        Connectivity.Current.ConnectivityChanged += (_, e) =>
        {
            // Call the internal ConnectivityChanged event
            ConnectivityChanged?.Invoke();

            // Have connection been recovered?
            if (e.NetworkAccess is NetworkAccess.Internet or NetworkAccess.ConstrainedInternet)
            {
                // Call the internal ConnectivityRecovered event
                ConnectivityRecovered?.Invoke();
            }
        };
    }

    /// <summary>
    /// Stricter than the recovery check: ConstrainedInternet counts as recovered but not as
    /// connected.
    /// </summary>
    public bool IsConnected => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;

    public Action<bool>? TourUpdating { get; set; }

    /// <summary>
    /// Used to subscribe/unsubscribe to Connectivity.ConnectivityChanged
    /// </summary>
    public virtual event Action? ConnectivityChanged;

    /// <summary>
    /// Used to subscribe/unsubscribe to Connectivity.Current.ConnectivityChanged is detected and the connection has been recovered 
    /// </summary>
    public virtual event Action? ConnectivityRecovered;
}
