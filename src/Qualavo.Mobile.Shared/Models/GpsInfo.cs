/*
 * GPS coordinates plus distance and tolerance, every field nullable; the parameterless constructor
 * sets nothing.
 */
namespace Qualavo.Mobile.Shared.Models;

public class GpsInfo
{
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? Distance { get; set; }
    public double? Tolerance { get; set; }

    public GpsInfo()
    {
        
    }
}
