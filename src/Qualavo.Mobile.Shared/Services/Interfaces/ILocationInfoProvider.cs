/*
 * Receives location updates and listener failures, and fetches a location asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface ILocationInfoProvider
    {
        void HandleLocationChanged(LocationInfo locationInfo);
        void HandleListeningFailed(Exception ex);
        /// <summary>
        /// Both parameters are optional, defaulting to 0 and null.
        /// </summary>
        Task<LocationInfo> GetLocationAsync(int attemptNum = 0, LocationInfo mostAccurateAttempt = null);
    }
}
