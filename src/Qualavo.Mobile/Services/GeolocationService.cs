/*
 * Feeds device location updates into a location provider and answers location requests from that
 * provider rather than querying the device. The constructor subscribes to the change and failure
 * events and starts foreground listening. Dispose unsubscribes from both and stops listening.
 */
using AutoMapper;
using Microsoft.Extensions.Logging.Abstractions;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Services;

internal class GeolocationService : IGeolocationService, IDisposable
{
    private readonly ILocationInfoProvider _locationInfoProvider;
    private readonly IMapper _mapper;

    public GeolocationService(ILocationInfoProvider locationInfoProvider, IMapper mapper)
    {
        _locationInfoProvider = locationInfoProvider;
        _mapper = mapper;
        Geolocation.Default.LocationChanged += GeolocationChanged;
        Geolocation.Default.ListeningFailed += GeolocationFailed;
        // Listening uses best accuracy and a 5-second interval. The task is not awaited, so a
        // failure to start reaches the provider only through the inner exception in the faulted
        // continuation.
        _ = Geolocation.Default.StartListeningForegroundAsync(new GeolocationListeningRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(5)))
            .ContinueWith(t => _locationInfoProvider.HandleListeningFailed(t.Exception!.InnerException!), TaskContinuationOptions.OnlyOnFaulted);
    }

    #region IDisposable
    public void Dispose()
    {
        Geolocation.Default.LocationChanged -= GeolocationChanged;
        Geolocation.Default.ListeningFailed -= GeolocationFailed;
        Geolocation.Default.StopListeningForeground();
    }
    #endregion IDisposable

    #region private methods

    private void GeolocationChanged(object? sender, GeolocationLocationChangedEventArgs e)
    {
        // A null device location is passed on as null; otherwise AutoMapper converts it to
        // LocationInfo.
        _locationInfoProvider.HandleLocationChanged(e.Location == null ? null : _mapper.Map<LocationInfo>(e.Location));
    }

    private void GeolocationFailed(object? sender, GeolocationListeningFailedEventArgs e)
    {
        // The text of the error value becomes the exception message.
        _locationInfoProvider.HandleListeningFailed(new GeolocationListeningException($"{e.Error}"));
    }

    #endregion private methods

    #region public methods

    public async Task<LocationInfo?> GetLocationAsync()
    {
        return await _locationInfoProvider.GetLocationAsync();
    }
    public double CalculateDistance(LocationInfo start, double destinationLatitude, double destinationLongitude)
    {
        // The distance is returned in kilometres.
        return new Location(start.Latitude, start.Longitude).CalculateDistance(destinationLatitude, destinationLongitude, DistanceUnits.Kilometers);
    }

    #endregion public methods
}
