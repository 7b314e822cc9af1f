/*
 * Gets the current location, possibly null, and measures distance to given coordinates.
 */
namespace Qualavo.Mobile.Shared.Services;
public interface IGeolocationService
{
  Task<LocationInfo?> GetLocationAsync();
  double CalculateDistance(LocationInfo start, double destinationLatitude, double destinationLongitude);
}
