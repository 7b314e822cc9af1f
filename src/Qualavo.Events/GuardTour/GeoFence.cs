/*
 * A radius around a Location, and the Location starts as a new instance rather than null.
 */
namespace Qualavo.Events.GuardTour;

public class GeoFence
{
	public int Radius { get; set; }
	public Location Location { get; set; } = new();
}

public class Location
{
	public decimal Latitude { get; set; }
	public decimal Longitude { get; set; }
	public decimal? GpsAccuracy { get; set; }
}
