/*
 * Fetches the device's location when the component initializes and fills in street address, city,
 * state and zip by reverse lookup. It then shows the position on a Google map with a marker and a
 * red circle. Drawing needs both a map instance and a location, so it is tried after the map
 * initializes and again after the location arrives. Each try returns quietly until both exist.
 * IsBusy and IsSuccess carry the fetch status to the markup.
 */
using GoogleMapsComponents;
using GoogleMapsComponents.Maps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Authentication;

public partial class DeviceTestInfo
{
    [Inject]
    private IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    private IPlatformInfoService PlatformInfoService { get; set; } = default!;

    [Inject]
    private GoogleMaps.LocationServices.GoogleLocationService GoogleLocationService { get; set; } = default!;

    [Inject]
    private ILogger<DeviceTestInfo> Logger { get; set; } = default!;

    [Inject]
    private IGeolocationService GeolocationService { get; set; } = default!;

    [Parameter] public bool ShowInfo { get; set; } = true;

    [Parameter]
    public EventCallback CloseTestInfo { get; set; }

    private GoogleMap? _gmap1;
    private MapOptions? _mapOptions;

    private bool IsBusy { get; set; }
    /// <summary>
    /// Null until the first fetch finishes, then true when a location came back and false when none
    /// did or the fetch threw.
    /// </summary>
    private bool? IsSuccess { get; set; }
    private LocationInfo? LocationInfo { get; set; }

    private async Task OnAfterMapInitAsync()
    {
        LoadMapData();
    }

    private async Task LoadMapData()
    {
        // Either caller may run first, and whichever runs before both exist draws nothing.
        if (LocationInfo == null || _gmap1 == null)
        {
            return;
        }

        var currentLocation = new LatLngLiteral(LocationInfo.Latitude, LocationInfo.Longitude);
        _mapOptions = new MapOptions
        {
            Zoom = 14,
            Center = currentLocation,
            FullscreenControl = false,
            ZoomControl = false,
            StreetViewControl = false,
            MapTypeControl = false
        };

        var jsRuntime = _gmap1.JsRuntime;

        // add Marker
        _ = await Marker.CreateAsync(jsRuntime, new MarkerOptions
        {
            Position = currentLocation,
            Map = _gmap1.InteropObject,
            Draggable = true,
            Icon = new Icon
            {
                Url = "images/locationMarker.svg",
            },
        });

        // The options are applied after the marker is added, centering the map on the location at
        // zoom 14 with the built-in controls hidden.
        await _gmap1.InteropObject.SetOptions(_mapOptions);


        jsRuntime = _gmap1.JsRuntime;

        // The radius is in meters, so the circle marks 200 m around the location.
        var circleOptions = new CircleOptions()
        {
            Map = _gmap1.InteropObject,
            Radius = 200,
            Center = currentLocation,
            FillColor = "Red",
        };

        // add Circle
        _ = await Circle.CreateAsync(jsRuntime, circleOptions);
        StateHasChanged();
    }


    public async Task GetLocationData()
    {
        try
        {
            IsBusy = true;
            LocationInfo = await GeolocationService.GetLocationAsync();
            IsSuccess = LocationInfo != null;

            if (IsSuccess == true)
            {
                var addressData = GoogleLocationService.GetAddressFromLatLang(LocationInfo.Latitude, LocationInfo.Longitude);
                // The lookup replaces the address fields only when it returns a non-blank city, so
                // a partial result leaves them as the location service set them.
                if (!string.IsNullOrWhiteSpace(addressData.City))
                {
                    LocationInfo.StreetAddress = addressData.Address;
                    LocationInfo.City = addressData.City;
                    LocationInfo.State = addressData.State;
                    LocationInfo.Zip = addressData.Zip;
                }
                LoadMapData();
            }
        }
        catch (Exception ex)
        {
            // Failures are logged only at debug level and turned into IsSuccess = false, while the
            // finally block still clears IsBusy.
            Logger.LogDebug(ex, "getLocationData Failed. {message}", ex.Message);
            IsSuccess = false;
        }
        finally
        {
            IsBusy = false;
        }
    }

  protected override async Task OnInitializedAsync()
    {
        await GetLocationData();

        await base.OnInitializedAsync();
    }
}
