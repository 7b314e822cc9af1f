// Stand-in for Microsoft.Maui.Essentials' Location, DistanceUnits and Geolocation (GPS listening).
// The position is the one set through Qualavo.Stubs.Maui.DeviceState by whoever runs the app.
namespace Microsoft.Maui.Devices.Sensors;

public enum DistanceUnits
{
    Kilometers,
    Miles
}

public class Location
{
    const double EarthRadiusKilometers = 6371.0;
    const double KilometersPerMile = 1.609344;

    public Location(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double? Altitude { get; set; }
    public double? Accuracy { get; set; }

    /// <summary>Great-circle (haversine) distance from this location to the given point.</summary>
    public double CalculateDistance(double latitude, double longitude, DistanceUnits units)
    {
        static double Rad(double degrees) => degrees * Math.PI / 180.0;
        var dLat = Rad(latitude - Latitude);
        var dLon = Rad(longitude - Longitude);
        var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Rad(Latitude)) * Math.Cos(Rad(latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
        var kilometers = EarthRadiusKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        return units == DistanceUnits.Miles ? kilometers / KilometersPerMile : kilometers;
    }
}

public enum GeolocationAccuracy
{
    Default,
    Lowest,
    Low,
    Medium,
    High,
    Best
}

public enum GeolocationError
{
    PositionUnavailable,
    Unauthorized
}

public class GeolocationListeningRequest
{
    public GeolocationListeningRequest(GeolocationAccuracy accuracy, TimeSpan minimumTime)
    {
        DesiredAccuracy = accuracy;
        MinimumTime = minimumTime;
    }

    public GeolocationAccuracy DesiredAccuracy { get; }
    public TimeSpan MinimumTime { get; }
}

public class GeolocationLocationChangedEventArgs(Location location) : EventArgs
{
    public Location Location { get; } = location;
}

public class GeolocationListeningFailedEventArgs(GeolocationError error) : EventArgs
{
    public GeolocationError Error { get; } = error;
}

public interface IGeolocation
{
    bool IsListeningForeground { get; }
    event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
    event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;
    Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request);
    void StopListeningForeground();
}

public static class Geolocation
{
    public static IGeolocation Default { get; } = new GeolocationImplementation();
}

class GeolocationImplementation : IGeolocation
{
    public bool IsListeningForeground { get; private set; }

    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed;

    /// <summary>
    /// The request's accuracy and minimum time are ignored. One fix, the current DeviceState
    /// position, is sent on a thread-pool thread right after starting, and later fixes arrive only
    /// through RaiseLocationChanged, not from a receiver at the requested interval as in MAUI.
    /// </summary>
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
    {
        IsListeningForeground = true;
        Qualavo.Stubs.Maui.DeviceState.OnChanged();
        // the receiver reports its current fix shortly after listening starts
        _ = Task.Run(() => RaiseLocationChanged(Qualavo.Stubs.Maui.DeviceState.Position));
        return Task.FromResult(true);
    }

    public void StopListeningForeground()
    {
        IsListeningForeground = false;
        Qualavo.Stubs.Maui.DeviceState.OnChanged();
    }

    internal void RaiseLocationChanged(Location location)
    {
        if (IsListeningForeground)
            LocationChanged?.Invoke(this, new GeolocationLocationChangedEventArgs(location));
    }

    internal void RaiseListeningFailed(GeolocationError error)
    {
        if (IsListeningForeground)
            ListeningFailed?.Invoke(this, new GeolocationListeningFailedEventArgs(error));
    }
}
