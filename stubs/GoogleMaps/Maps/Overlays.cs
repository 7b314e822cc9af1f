// Stand-in for BlazorGoogleMaps: markers and circles. Creating one puts it on its options' Map, which lists it.
using Microsoft.JSInterop;

namespace GoogleMapsComponents.Maps;

public class Marker
{
    private Marker(MarkerOptions options) => Options = options;

    public MarkerOptions Options { get; }

    /// <summary>
    /// The JS runtime is ignored: unlike BlazorGoogleMaps, which builds the marker through
    /// JavaScript, this only hands it to options.Map.
    /// </summary>
    public static Task<Marker> CreateAsync(IJSRuntime jsRuntime, MarkerOptions options)
    {
        var marker = new Marker(options);
        options.Map?.Add(marker);
        return Task.FromResult(marker);
    }

    public override string ToString() => $"Marker at {Options.Position?.ToString() ?? "no position"}"
        + (Options.Icon?.Url is string url ? $" ({url})" : "") + (Options.Draggable == true ? ", draggable" : "");
}

public class MarkerOptions
{
    public LatLngLiteral? Position { get; set; }
    public Map? Map { get; set; }
    public bool? Draggable { get; set; }
    public Icon? Icon { get; set; }
}

public class Icon
{
    public string? Url { get; set; }
}

public class Circle
{
    private Circle(CircleOptions options) => Options = options;

    public CircleOptions Options { get; }

    /// <summary>
    /// As with Marker, no JavaScript runs here.
    /// </summary>
    public static Task<Circle> CreateAsync(IJSRuntime jsRuntime, CircleOptions options)
    {
        var circle = new Circle(options);
        options.Map?.Add(circle);
        return Task.FromResult(circle);
    }

    public override string ToString() => FormattableString.Invariant($"Circle of {Options.Radius:0} m around {Options.Center?.ToString() ?? "no centre"}")
        + (Options.FillColor is string color ? $" ({color})" : "");
}

public class CircleOptions
{
    public Map? Map { get; set; }
    public double? Radius { get; set; }
    public LatLngLiteral? Center { get; set; }
    public string? FillColor { get; set; }
}
