/*
 * Incident report view model that adds nothing to BaseIncidentFileViewModel beyond keeping its own
 * reference to the camera service, which it also passes to the base constructor.
 */
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Serilog;

namespace Qualavo.Mobile.Shared.ViewModels;

public class IncidentReportViewModel : BaseIncidentFileViewModel
{
    private ICameraService _cameraService;
    
    public IncidentReportViewModel(ICameraService cameraService, ApplicationStateService appStateService, IConnectivityService connectivityService, Serilog.ILogger logger) : base(cameraService, appStateService, connectivityService, logger)
    {
        _cameraService = cameraService;
    }
}
