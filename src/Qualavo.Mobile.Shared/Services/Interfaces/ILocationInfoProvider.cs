using System;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface ILocationInfoProvider
    {
        void HandleLocationChanged(LocationInfo locationInfo);
        void HandleListingFailed(Exception ex);
        Task<LocationInfo> GetLocationAsync(int attemptNum = 0, LocationInfo mostAccurateAttempt = null);
    }
}
