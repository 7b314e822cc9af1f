/*
 * Shows a Google map with a driving route from the user's current location to a destination, a red
 * circle around the spot to reach, and a numbered list of steps under the map. During rendering,
 * the GoogleMap child's reference is captured into _map1. Its OnAfterInit callback then creates
 * the DirectionsRenderer and runs ProcessGpsLocationInfo, which calls AddDirections and copies the
 * first usable route leg into the address, distance, duration and step fields. Only then is
 * IsMapLoading cleared, so the loading block gives way to the prompt and directions panel. Without
 * destination coordinates, a marker and circle at the current location are drawn instead of a
 * route.
 */
using GoogleMapsComponents;
using GoogleMapsComponents.Maps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared;

public class DirectionsToDestination : ComponentBase
{
    #region Private Vars
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is null until the first render; later
    /// methods use it with the null-forgiving operator because they run only from the map's
    /// OnAfterInit callback.
    /// </summary>
    private GoogleMap? _map1;
    private MapOptions? _mapOptions;
    private string? _distance;
    private string? _duration;
    /// <summary>
    /// Each tuple holds the address text before its first comma and the text after it; the default
    /// (null, null) keeps the directions panel hidden until a route fills _destination.
    /// </summary>
    private (string, string) _start;
    private (string, string) _destination;
    private List<DirectionStep>? _steps;
    /// <summary>
    /// Created in OnAfterInitAsync and relied on by AddDirections, which must not run earlier.
    /// </summary>
    private DirectionsRenderer? _dirRend;
    #endregion

    #region Injected Services
    [Inject] private IJSRuntime JsRuntime { get; set; } = default!;
    #endregion

    #region Parameters
    /// <summary>
    /// Declared non-null but still checked in ProcessGpsLocationInfo; a null value means nothing is
    /// drawn.
    /// </summary>
    [Parameter] public LocationInfo CurrentLocation { get; set; } = default!;
    /// <summary>
    /// When null, the map container stays hidden and ProcessGpsLocationInfo does nothing.
    /// </summary>
    [Parameter] public GpsInfo? Destination { get; set; }
    [Parameter] public string? UserName { get; set; }
    [Parameter] public bool HideClose { get; set; }
    [Parameter] public string? AttemptedAction { get; set; }
    [Parameter] public EventCallback OnCloseCallback { get; set; } = default!;
    #endregion

    #region View Initialization
    /// <summary>
    /// After map has been rendered, add to directions and or circle of location.
    /// Only called from map1 ref
    /// </summary>
    private async Task OnAfterInitAsync() {
        // The renderer is bound to this map's interop object so routes it computes are drawn on
        // it.
        _dirRend = await DirectionsRenderer.CreateAsync(_map1!.JsRuntime, new DirectionsRendererOptions {
            Map = _map1.InteropObject
        });

        // IsMapLoading is cleared only after routing finishes, so the loading block stays visible
        // until the step fields are filled, and StateHasChanged then re-renders with them.
        await ProcessGpsLocationInfo();
        IsMapLoading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Add direction from origin to destination, and add a circle around the destination
    /// </summary>
    /// <param name="origin">The supplied current location as a latlngliteral</param>
    /// <param name="destination">The supplied destination location as a latlng litereal</param>
    /// <param name="tolerance">Distance in meters to allow being in the red circle to "complete" the action</param>
    /// <returns>
    /// Returns the directions result of between the two points to allow directions to be translated into a string
    /// </returns>
    private async Task<DirectionsResult?> AddDirections(LatLngLiteral origin, LatLngLiteral? destination, double? tolerance) {
        DirectionsResult? result = null;

        // Reattaches the renderer if it has no map before routing on it.
        if(await _dirRend!.GetMap() == null) {
            await _dirRend.SetMap(_map1!.InteropObject);
        }

        if (destination != null ) {
            var dirReqOptions = new DirectionsRequest {
                Origin = origin,
                Destination = destination,
                TravelMode = TravelMode.DRIVING
            };

            // With a destination the view centers on it at zoom 5 and keeps the zoom control.
            _mapOptions = new() {
                Center = destination,
                Zoom = 5,
                FullscreenControl = false,
                ZoomControl = true,
                StreetViewControl = false,
                MapTypeControl = false,
            };

            // All strip flags are false so the result keeps the legs, steps and paths that
            // ProcessGpsLocationInfo reads.
            result = await _dirRend.Route(dirReqOptions, new DirectionsRequestOptions() {
                StripLegsStepsLatLngs = false,
                StripOverviewPath = false,
                StripOverviewPolyline = false,
                StripLegsStepsPath = false,
                StripLegsSteps = false
            });
        } else {
            // Without a destination the map centers on the origin at zoom 13 and gets a draggable
            // marker with the location icon; result stays null.
            _mapOptions = new() {
                Zoom = 13,
                Center = origin,
                FullscreenControl = false,
                ZoomControl = false,
                StreetViewControl = false,
                MapTypeControl = false
            };
            var marker = await Marker.CreateAsync(_map1!.JsRuntime, new MarkerOptions() {
                Position = origin,
                Map = _map1.InteropObject,
                Draggable = true,
                Icon = new Icon() {
                    Url = "images/locationMarker.svg"
                },
            });
        }

        // Applies the chosen options to the live map; the same _mapOptions is also passed as the
        // Options parameter on the next render.
        await _map1!.InteropObject.SetOptions(_mapOptions);
        // Radius is the tolerance in meters, 1000 when none is given; the circle sits on the
        // destination, or on the origin when there is none.
        var circle = await Circle.CreateAsync(_map1.JsRuntime, new CircleOptions() {
            Map = _map1.InteropObject,
            Radius = tolerance ?? 1000,
            Center = destination ?? origin,
            FillColor = "Red"
        });

        return result;
    }
    #endregion
    /// <summary>
    /// Routes from the current location to the destination when the destination has coordinates,
    /// and fills the start, destination, distance, duration and step by step directions.
    /// Without coordinates only the current location is shown.
    /// </summary>
    public async Task ProcessGpsLocationInfo() {
        if(Destination != null && CurrentLocation != null) {
            // Either coordinate counts as present; a missing one becomes 0, e.g. Latitude 45 with
            // no Longitude routes to (45, 0).
            if (Destination.Longitude != null || Destination.Latitude != null) {
                var result = await AddDirections(new(CurrentLocation.Latitude, CurrentLocation.Longitude),
                    new(Destination.Latitude ?? 0, Destination.Longitude ?? 0),
                    Destination.Tolerance);

                // Takes the first route that has a leg with steps, then that leg; a null result or
                // a route without steps leaves all fields unchanged.
                var leg = result?.Routes
                    ?.FirstOrDefault(r => r.Legs.Any(l => l.Steps.Any()))
                    ?.Legs
                    .FirstOrDefault(l => l.Steps.Any());

                if (leg != null) {
                    _start = ParseAddress(leg.StartAddress);
                    _destination = ParseAddress(leg.EndAddress);
                    _duration = leg.Duration.Text;
                    _distance = leg.Distance.Text;
                    // "right" is tested before "left" and case-sensitively, so "Turn left onto
                    // Main St" gives Left, "Head north" gives Straight, and text containing both
                    // words gives Right.
                    _steps = new List<DirectionStep>(leg.Steps.Select(s => new DirectionStep {
                        Direction = s.Instructions?.Contains("right") == true
                            ? Direction.Right : s.Instructions?.Contains("left") == true
                            ? Direction.Left : Direction.Straight,
                        Instructions = s.Instructions ?? string.Empty,
                        Distance = s.Distance?.Text ?? string.Empty
                    })).ToList();
                }
            } else {
                // Only draws the marker and circle at the current location; the null result is not
                // used.
                var result = await AddDirections(new(CurrentLocation.Latitude, CurrentLocation.Longitude), null, Destination.Tolerance);
            }
        }
    }

    /// <summary>
    /// Splits at the first comma only: "12 Main St, Springfield, IL" gives ("12 Main St", "
    /// Springfield, IL") with the leading space kept; no comma gives (whole text, empty).
    /// </summary>
    private (string, string) ParseAddress(string rawAddress) {
        var firstComma = rawAddress.IndexOf(',');
        return firstComma > -1 ? (rawAddress.Substring(0, firstComma), rawAddress.Substring(firstComma + 1, rawAddress.Length - firstComma - 1)) : (rawAddress, string.Empty);
    }

    #region Rendering
    /// <summary>
    /// Render tree built by hand with fixed sequence numbers; the step loop reuses 36 to 53 for
    /// each step, which Blazor allows for repeated content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        // The loading block is visible only while IsMapLoading is true.
        builder.AddAttribute(1, "class", "mx-auto w-75 " + (IsMapLoading ? "" : "d-none"));
        builder.AddMarkupContent(2, "<img class=\"mx-auto mb-4\" src=\"/images/gpsAccessing.svg\">\r\n    <img class=\"loader\" src=\"/images/loadingCircle.svg\">\r\n    ");
        builder.AddMarkupContent(3, "<label class=\"text-center mt-4\">Waiting on your location...</label>");
        builder.CloseElement();

        builder.OpenElement(4, "label");
        // Prompt shown once loading ends, with AttemptedAction inserted into the sentence.
        builder.AddAttribute(5, "class", "text-center " + (!IsMapLoading ? "" : "d-none"));
        builder.AddAttribute(6, "style", "padding-bottom:16px;");
        builder.AddContent(7, "Please follow the directions and get inside the red circle to ");
        builder.AddContent(8, AttemptedAction);
        builder.AddContent(9, ".");
        builder.CloseElement();

        builder.OpenElement(10, "div");
        // The map is always added to the tree and only hidden with d-none, so the GoogleMap
        // component still initializes and fires OnAfterInit while loading.
        builder.AddAttribute(11, "class", "k-flex-initial " + (Destination != null && !IsMapLoading ? "" : "d-none"));
        builder.AddAttribute(12, "id", "mapContainer");
        builder.OpenComponent<GoogleMap>(13);
        builder.AddComponentParameter(14, "Options", _mapOptions);
        builder.AddComponentParameter(15, "Height", "100%");
        builder.AddComponentParameter(16, "OnAfterInit", EventCallback.Factory.Create(this, OnAfterInitAsync));
        // This capture is what sets _map1 for OnAfterInitAsync and AddDirections.
        builder.AddComponentReferenceCapture(17, map => _map1 = (GoogleMap)map);
        builder.CloseComponent();
        builder.CloseElement();

        // The panel appears only after a route has filled _destination and loading has finished.
        if (!string.IsNullOrWhiteSpace(_destination.Item1) && !IsMapLoading) {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "directionsContainer");
            builder.OpenElement(20, "div");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "style", "line-height: 1.5; border: 1px grey solid; background-color: lightgrey;");
            builder.OpenComponent<MapPin>(23);
            builder.AddComponentParameter(24, "PinLetter", "A");
            builder.CloseComponent();
            builder.OpenElement(25, "p");
            builder.OpenElement(26, "b");
            builder.AddContent(27, _start.Item1);
            builder.CloseElement();
            builder.AddMarkupContent(28, "<br>");
            builder.AddContent(29, _start.Item2);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "p");
            builder.AddAttribute(31, "style", "margin-top:10px;");
            builder.AddContent(32, _distance);
            builder.AddContent(33, " About ");
            builder.AddContent(34, _duration);
            builder.CloseElement();
            builder.AddMarkupContent(35, "<hr class=\"w-100\" style=\"margin-top: 4px; margin-bottom: 4px;\">");

            // Steps are listed between pin A (start) and pin B (destination).
            if (_steps?.Any() == true) {
                foreach (var step in _steps) {
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "d-flex");
                    builder.OpenElement(38, "img");
                    // Straight steps still get the right arrow image but it is hidden, keeping the
                    // step text aligned.
                    builder.AddAttribute(39, "src", "images/" + (step.Direction == Direction.Left ? "arrowLeft.svg" : "arrowRight.svg"));
                    builder.AddAttribute(40, "style", "height: 20px;margin-left:-2px;margin-right:2px; " + (step.Direction == Direction.Straight ? "visibility:hidden" : ""));
                    builder.CloseElement();
                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "class", "w-100 d-flex");
                    builder.OpenElement(43, "p");
                    builder.AddAttribute(44, "class", "k-flex-initial");
                    // Step numbers are the 1-based position found by IndexOf.
                    builder.AddContent(45, _steps.IndexOf(step) + 1);
                    builder.AddContent(46, ". ");
                    builder.CloseElement();
                    builder.OpenElement(47, "p");
                    builder.AddAttribute(48, "class", "mx-1 k-flex-auto");
                    // Instructions are rendered as markup, so HTML tags in the route text display
                    // as formatting instead of escaped text.
                    builder.AddContent(49, new MarkupString(step.Instructions));
                    builder.CloseElement();
                    builder.OpenElement(50, "label");
                    builder.AddAttribute(51, "class", "text-right");
                    builder.AddContent(52, step.Distance);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(53, "<hr class=\"w-100\" style=\"margin-top: 10px; margin-bottom: 10px;\">");
                }
            }

            if (!string.IsNullOrWhiteSpace(_destination.Item1)) {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "id", "destination");
                builder.AddAttribute(56, "style", "line-height: 1.5; border: 1px grey solid; background-color: lightgrey;");
                builder.OpenComponent<MapPin>(57);
                builder.AddComponentParameter(58, "PinLetter", "B");
                builder.CloseComponent();
                builder.OpenElement(59, "p");
                builder.OpenElement(60, "b");
                builder.AddContent(61, _destination.Item1);
                builder.CloseElement();
                builder.AddMarkupContent(62, "<br>");
                builder.AddContent(63, _destination.Item2);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            // The Close button only exists inside the directions panel, and HideClose removes it
            // there too.
            if (!HideClose) {
                builder.OpenComponent<TelerikButton>(64);
                builder.AddComponentParameter(65, "Class", "btn-tertiary float-end");
                // The click is forwarded to the parent's OnCloseCallback.
                builder.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseCallback));
                builder.AddAttribute(67, "ChildContent", (RenderFragment)(content => content.AddContent(68, "Close")));
                builder.CloseComponent();
            }
        }
    }
    #endregion

    /// <summary>
    /// Starts true and is set false only at the end of OnAfterInitAsync.
    /// </summary>
    private bool IsMapLoading { get; set; } = true;
}
