/*
 * Area defined by a centre Location, which is non-null by default, and an integer radius.
 */
namespace Qualavo.GuardTours.Contract.Model;

public class GeoFence
{
    public Location Location { get; set; } = new();
    public int Radius { get; set; }
}
