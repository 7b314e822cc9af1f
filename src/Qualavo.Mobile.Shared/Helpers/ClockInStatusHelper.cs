/*
 * Decides whether the guard counts as clocked in. It fetches pin info, saves it to storage, and
 * then requires both a stored work order token and a pin that does not report IsClockedIn as
 * false.
 */
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Helpers
{
    public class ClockInStatusHelper : IClockInStatusHelper
    {
        private IStorageService _storageService;
        private IGuardInfoService _guardInfoService;
        private IConnectivityService _connectivityService;

        public ClockInStatusHelper(IStorageService storageService, IGuardInfoService guardInfoService, IConnectivityService connectivityService)
        {
            _storageService = storageService;
            _guardInfoService = guardInfoService;
            _connectivityService = connectivityService;
        }

        public async Task<bool> CheckIfClockedIn()
        {
            // The current connectivity state is passed to the fetch. A null pin ends the check
            // with false before anything is stored.
            var pin = await _guardInfoService.GetPinInfoAsync(_connectivityService.IsConnected);

            if (pin is null)
                return false;

            // Storing comes before the token and clock-in checks, so a fetched pin is saved even
            // when the method returns false.
            _storageService.StorePinInfo(pin);

            var token = _storageService.GetWorkOrderToken();

            if (token is null)
                return false;

            if (pin?.IsClockedIn == false)
                return false;

            return true;
        }
    }
}
