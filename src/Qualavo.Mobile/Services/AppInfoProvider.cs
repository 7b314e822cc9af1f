/*
 * Builds a LogProperties snapshot for log enrichment from platform info, the last stored location
 * and MAUI device, connectivity and app info, converting each source through AutoMapper.
 * UpdateLocationData replaces the stored location that later GetLogProperties calls map into the
 * Geo section, and the generic Map helper turns mapping failures into a logged error and a default
 * result.
 */
using AutoMapper;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Qualavo.Mobile.Api.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Serilog;

namespace Qualavo.Mobile.Services;
public class AppInfoProvider : IAppInfoProvider
{
    private readonly IPlatformInfoService _platformInfoService;
    /// <summary>
    /// Starts as an empty LocationInfo so Geo mapping has a source before any update arrives.
    /// </summary>
    private LocationInfo _locationInfo;
    private readonly IMapper _mapper;

    public AppInfoProvider(IPlatformInfoService platformInfoService, IMapper mapper)
    {
        _platformInfoService = platformInfoService;
        _mapper = mapper;
        _locationInfo = new LocationInfo();
    }

    public LogProperties GetLogProperties()
    {
        var logProps = new LogProperties
        {
            Os = new LogProperties.OsInfo { Version = _platformInfoService.VersionNumber },
            Usr = new LogProperties.UserInfo { DeviceId = _platformInfoService.DeviceId },
            Geo = _mapper.Map<LogProperties.GeoInfo>(_locationInfo)
        };

        // The null-conditional leaves Version null when AppInfo.Current is null.
        logProps.Version = AppInfo.Current?.VersionString;
        logProps.Device = Map<LogProperties.DeviceInfo, IDeviceInfo>(DeviceInfo.Current);
        logProps.Connection = Map<LogProperties.ConnectionInfo, IConnectivity>(Connectivity.Current);

        // these trip a thread safety warning from MAUI
        MainThread.BeginInvokeOnMainThread(() =>
        {
            logProps.App = Map<LogProperties.AppInfo, IAppInfo>(AppInfo.Current);

            // Map returns null when the device mapping fails, so Display is set only when Device
            // exists.
            if (logProps.Device != null)
            {
                logProps.Device.Display = Map<LogProperties.DeviceInfo.DisplayInfo, IDeviceDisplay>(DeviceDisplay.Current);
            }
        });

        return logProps;
    }

    public void UpdateLocationData(LocationInfo locationInfo)
    {
        _locationInfo = locationInfo;
    }

    /// <summary>
    /// Returns default, null for reference types, instead of throwing; callers must handle a
    /// missing section.
    /// </summary>
    public DestType Map<DestType, SourceType>(SourceType source)
    {
        try
        {
            return _mapper.Map<DestType>(source);
        }
        catch (AutoMapperMappingException ex)
        {
            Log.Logger.Error("Mapping error: {0}", ex.Message);
        }
        catch (Exception ex)
        {
            Log.Logger.Error("Error: {0}", ex.Message);
        }
        return default!;
    }

}
