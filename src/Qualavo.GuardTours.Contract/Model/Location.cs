/*
 * Coordinates as doubles, with GPS accuracy nullable so it can be omitted.
 */
namespace Qualavo.GuardTours.Contract.Model;

public class Location
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double? GpsAccuracy { get; set; }
}
