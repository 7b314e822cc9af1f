// Stand-in for BlazorGoogleMaps: directions. Google's directions service cannot be had, so Route gives the straight
// line from origin to destination: one route with one leg whose distance is the great-circle distance, whose duration
// is that distance at a typical driving speed, and whose one step says which way to head.
using Microsoft.JSInterop;

namespace GoogleMapsComponents.Maps;

public class DirectionsRenderer
{
    private const double EarthRadiusMetres = 6371000;
    private const double MetresPerMile = 1609.344;
    private const double DrivingMetresPerSecond = 50 * 1000 / 3600d; // 50 km/h
    private static readonly string[] Headings = { "north", "northeast", "east", "southeast", "south", "southwest", "west", "northwest" };

    private Map? _map;
    private string? _shown;

    /// <summary>
    /// Nothing is created in the browser here, and jsRuntime is never read; the library's
    /// CreateAsync builds the renderer as a JavaScript object through that runtime.
    /// </summary>
    public static Task<DirectionsRenderer> CreateAsync(IJSRuntime jsRuntime, DirectionsRendererOptions options)
    {
        var renderer = new DirectionsRenderer();
        renderer.SetMap(options.Map);
        return Task.FromResult(renderer);
    }

    public Task<Map?> GetMap() => Task.FromResult(_map);

    public Task SetMap(Map? map)
    {
        _map?.Remove(this);
        _map = map;
        _map?.Add(this);
        return Task.CompletedTask;
    }

    public Task<DirectionsResult?> Route(DirectionsRequest request, DirectionsRequestOptions options)
    {
        // request.TravelMode is never read, and distances always come out in feet or miles,
        // whereas Google's directions service takes its default unit system from the origin's
        // country. Example: 100 m is under a tenth of a mile (160.9 m), so it reads "328 ft"; 20
        // km reads "12.4 mi", and at 50 km/h its 1440 s read "24 mins".
        var (metres, bearing) = Measure(request.Origin, request.Destination);
        var distance = new DirectionsMeasure(FormatDistance(metres));
        var seconds = metres / DrivingMetresPerSecond;
        _shown = $"Route (straight line) from {request.Origin} to {request.Destination}: {distance.Text}";
        _map?.Redraw();

        var leg = new DirectionsLeg
        {
            StartAddress = request.Origin.ToString(),
            EndAddress = request.Destination.ToString(),
            Distance = distance,
            Duration = new DirectionsMeasure(FormatDuration(seconds)),
            Steps = options.StripLegsSteps
                ? new List<DirectionsStep>()
                : new List<DirectionsStep>
                {
                    new() { Instructions = $"Head <b>{Headings[(int)Math.Round(bearing / 45) % 8]}</b> towards {request.Destination}", Distance = distance }
                }
        };
        return Task.FromResult<DirectionsResult?>(new DirectionsResult { Routes = new List<DirectionsRoute> { new() { Legs = new List<DirectionsLeg> { leg } } } });
    }

    // Haversine distance and initial bearing (degrees from north) between two points.
    private static (double Metres, double Bearing) Measure(LatLngLiteral from, LatLngLiteral to)
    {
        double Rad(double degrees) => degrees * Math.PI / 180;
        var (lat1, lat2, dLat, dLng) = (Rad(from.Lat), Rad(to.Lat), Rad(to.Lat - from.Lat), Rad(to.Lng - from.Lng));
        var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLng / 2), 2);
        var metres = 2 * EarthRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        var bearing = Math.Atan2(Math.Sin(dLng) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLng));
        return (metres, (bearing * 180 / Math.PI + 360) % 360);
    }

    private static string FormatDistance(double metres) => metres < MetresPerMile / 10
        ? FormattableString.Invariant($"{metres * 3.28084:0} ft")
        : FormattableString.Invariant($"{metres / MetresPerMile:0.0} mi");

    private static string FormatDuration(double seconds)
    {
        var time = TimeSpan.FromMinutes(Math.Max(1, Math.Round(seconds / 60)));
        var minutes = time.Minutes == 1 ? "1 min" : $"{time.Minutes} mins";
        return time.TotalHours >= 1 ? $"{(int)time.TotalHours} hour{((int)time.TotalHours == 1 ? "" : "s")} {minutes}" : minutes;
    }

    public override string ToString() => _shown ?? "Directions (no route yet)";
}

public class DirectionsRendererOptions
{
    public Map? Map { get; set; }
}

public enum TravelMode
{
    DRIVING
}

public class DirectionsRequest
{
    public LatLngLiteral Origin { get; set; } = default!;
    public LatLngLiteral Destination { get; set; } = default!;
    public TravelMode TravelMode { get; set; }
}

// Which parts of the result to leave out; the stand-in's result has steps but no paths or polylines.
public class DirectionsRequestOptions
{
    public bool StripLegsStepsLatLngs { get; set; }
    public bool StripOverviewPath { get; set; }
    public bool StripOverviewPolyline { get; set; }
    public bool StripLegsStepsPath { get; set; }
    public bool StripLegsSteps { get; set; }
}

public class DirectionsResult
{
    public List<DirectionsRoute> Routes { get; set; } = new();
}

public class DirectionsRoute
{
    public List<DirectionsLeg> Legs { get; set; } = new();
}

public class DirectionsLeg
{
    public string StartAddress { get; set; } = string.Empty;
    public string EndAddress { get; set; } = string.Empty;
    public DirectionsMeasure Distance { get; set; } = default!;
    public DirectionsMeasure Duration { get; set; } = default!;
    public List<DirectionsStep> Steps { get; set; } = new();
}

public class DirectionsStep
{
    public string? Instructions { get; set; }
    public DirectionsMeasure? Distance { get; set; }
}

public record DirectionsMeasure(string Text);
