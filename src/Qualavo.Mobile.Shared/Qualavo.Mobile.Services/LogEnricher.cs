/*
 * Serilog enricher that adds app, device, OS, connection, geo and user details to every log event,
 * plus QA session details when stored. The user block comes from the PIN info of a logged-in
 * guard.
 */
using AutoMapper;
using Qualavo.Mobile.Api.Shared.Models;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Serilog.Core;
using Serilog.Events;

namespace Qualavo.Mobile.Services;

public class LogEnricher : ILogEventEnricher
{
    private readonly IAppInfoProvider _appInfoProvider;
    private readonly IStorageService _storageService;
    private readonly IMapper _mapper;

    public LogEnricher(
        IStorageService storageService,
        IAppInfoProvider appInfoProvider,
        IMapper mapper)
    {
        _appInfoProvider = appInfoProvider;
        _storageService = storageService;
        _mapper = mapper;
    }

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        var logProperties = _appInfoProvider.GetLogProperties();

        var pinInfo = _storageService.GetPinInfo();


        // Guard is logged in, update user info.
        if (pinInfo != null)
        {
            // Map over PIN info to the log properties
            var deviceId = logProperties.Usr.DeviceId;
            // Replaces the whole user block with mapped PIN data, so the device ID is read first
            // and put back below.
            logProperties.Usr = _mapper.Map<LogProperties.UserInfo>(pinInfo);
            logProperties.Usr.DeviceId = deviceId;
        }

        var qaSessionInfo = _storageService.GetQaSessionInfo();

        if (qaSessionInfo != null)
        {
            // Only added when QA session info is stored; the object is destructured so its fields
            // become searchable.
            logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("QaSessionInfo", qaSessionInfo, destructureObjects: true));
        }

        // AddOrUpdateProperty overwrites properties of the same name already on the event, so
        // these values win.
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("Version", logProperties.Version));
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("App", logProperties.App, destructureObjects: true));
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("Device", logProperties.Device, destructureObjects: true));
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("Os", logProperties.Os, destructureObjects: true));
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("Connection", logProperties.Connection, destructureObjects: true));
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("Geo", logProperties.Geo, destructureObjects: true));
        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("Usr", logProperties.Usr, destructureObjects: true));
    }
}
