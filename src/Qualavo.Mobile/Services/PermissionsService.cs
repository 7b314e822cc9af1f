/*
 * Wraps MAUI's Permissions API for foreground (when-in-use) location and translates MAUI's
 * PermissionStatus into the shared PermissionStatusEnum through a lookup table. Checking only
 * reads the current status, while requesting may prompt the user. On Android, requesting first
 * secures the foreground permission and returns Denied if that fails. Then, on every platform, it
 * re-checks, shows an explanatory alert through the injected dialog service when the platform asks
 * for a rationale, and requests again.
 */
using Microsoft.Maui.ApplicationModel;
using Qualavo.Mobile.Shared.Services;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;

namespace Qualavo.Mobile.Services
{
    internal class PermissionsService(IDialogService dialogService) : IPermissionsService
    {
        private IDialogService DialogService { get; } = dialogService;

        /// <summary>
        /// Each MAUI status has one shared counterpart here; both methods fall back to Unknown for
        /// any status missing from this table.
        /// </summary>
        private readonly Dictionary<PermissionStatus, PermissionStatusEnum> _statusMap = new()
        {
            { PermissionStatus.Granted, PermissionStatusEnum.Granted },
            { PermissionStatus.Denied, PermissionStatusEnum.Denied },
            { PermissionStatus.Disabled, PermissionStatusEnum.Disabled },
            { PermissionStatus.Restricted, PermissionStatusEnum.Restricted },
            { PermissionStatus.Unknown, PermissionStatusEnum.Unknown }
        };
        
        public async Task<PermissionStatusEnum> CheckLocationInUsePermissionAsync()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            return _statusMap.TryGetValue(status, out PermissionStatusEnum mappedValue) ? mappedValue : PermissionStatusEnum.Unknown;
            
        }

        public async Task<PermissionStatusEnum> RequestLocationInUsePermissionAsync()
        {
            // Android permission - Foreground
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var fgStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                
                if (fgStatus != PermissionStatus.Granted)
                {
                    fgStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }

                // Any non-granted result, including Disabled or Restricted, is reported as Denied
                // here, which skips the rationale and the second request.
                if (fgStatus != PermissionStatus.Granted)
                {
                    return PermissionStatusEnum.Denied;
                }
            }
            
            // On Android this re-check reads Granted after the block above succeeded, so no second
            // prompt follows; other platforms reach here directly.
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                if (Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>())
                {
                   await DialogService.AlertAsync("Please grant location permission", 
                       "Please allow us to collect your location in the background, even when the app is not in use, and only when you're clocked in and your shift isn't over. GuardLink uses this data to report device status periodically to give us info on how to plan guarding tours and staffing needs when the shift is configured to record this data.");
                }
                
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }

            
            return _statusMap.TryGetValue(status, out PermissionStatusEnum mappedValue) ? mappedValue : PermissionStatusEnum.Unknown;
        }
    }
}
