/*
 * Supplies a location from a source the caller gives, instead of the device: either a delegate run
 * on each request or one fixed location. Distance is measured the same way as in the device
 * service.
 */
using Qualavo.Mobile.Shared.Services;
using UserLocation = Qualavo.Mobile.Shared.Services.LocationInfo;

namespace Qualavo.Mobile.Services;

public class FakeLocationService : IGeolocationService
{
    private readonly Func<Task<UserLocation>> _locationInfoProvider;

    public FakeLocationService(Func<Task<UserLocation>> locationInfoProvider)
    {
        _locationInfoProvider = locationInfoProvider;
    }

    public FakeLocationService(UserLocation locationInfo)
    {
        // A fixed location is wrapped in an already completed task, so every call returns it.
        _locationInfoProvider = () => Task.FromResult(locationInfo);
    }

    public double CalculateDistance(UserLocation start, double destinationLatitude, double destinationLongitude)
    {
        return new Microsoft.Maui.Devices.Sensors.Location(start.Latitude, start.Longitude).CalculateDistance(destinationLatitude, destinationLongitude, Microsoft.Maui.Devices.Sensors.DistanceUnits.Kilometers);
    }

    public Task<UserLocation> GetLocationAsync()
    {
        return _locationInfoProvider();
    }
}
