// Stand-in for BlazorGoogleMaps: the map object behind a GoogleMap component (its options and what is drawn on it).
namespace GoogleMapsComponents.Maps;

public class Map
{
    internal MapOptions? Options { get; set; }
    internal List<object> Overlays { get; } = new();
    internal event Action? Changed;

    /// <summary>
    /// This gives the center last passed to SetOptions, or null before any, not where the user has
    /// since panned; the library asks the live map instead.
    /// </summary>
    public Task<LatLngLiteral?> GetCenter() => Task.FromResult(Options?.Center);

    public Task SetOptions(MapOptions options)
    {
        Options = options;
        Changed?.Invoke();
        return Task.CompletedTask;
    }

    internal void Add(object overlay)
    {
        Overlays.Add(overlay);
        Changed?.Invoke();
    }

    internal void Remove(object overlay)
    {
        Overlays.Remove(overlay);
        Changed?.Invoke();
    }

    internal void Redraw() => Changed?.Invoke();
}

public class MapOptions
{
    public int? Zoom { get; set; }
    public LatLngLiteral? Center { get; set; }
    public bool? ZoomControl { get; set; }
    public bool? StreetViewControl { get; set; }
    public bool? MapTypeControl { get; set; }
    public bool? FullscreenControl { get; set; }
}

public class LatLngLiteral
{
    public LatLngLiteral(double lat, double lng)
    {
        Lat = lat;
        Lng = lng;
    }

    public double Lat { get; set; }
    public double Lng { get; set; }

    public override string ToString() => FormattableString.Invariant($"{Lat:0.000000}, {Lng:0.000000}");
}
