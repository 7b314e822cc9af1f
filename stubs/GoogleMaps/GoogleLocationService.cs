// Stand-in for GoogleMaps.LocationServices: no geocoding service can be had here, so the "address" of a point is
// built from its coordinates: the street line is the point itself, the city the ~1 km grid square it lies in
// (coordinates to two decimals with their hemispheres); state and zip stay empty.
using System.Globalization;

namespace GoogleMaps.LocationServices;

public class GoogleLocationService
{
    public AddressData GetAddressFromLatLang(double latitude, double longitude) => new()
    {
        Address = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", latitude, longitude),
        City = string.Format(CultureInfo.InvariantCulture, "{0:0.00}° {1} {2:0.00}° {3}",
            Math.Abs(latitude), latitude < 0 ? "S" : "N", Math.Abs(longitude), longitude < 0 ? "W" : "E"),
        State = string.Empty,
        Zip = string.Empty
    };
}

public class AddressData
{
    public string? Address { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
}
