/*
 * Passes platform location callbacks to waiting callers through one shared TaskCompletionSource.
 * HandleLocationChanged completes it, or swaps in a completed one, and forwards the reading to the
 * app info provider. HandleListeningFailed faults it. GetLocationAsync awaits it with a timeout
 * and makes up to five reads, one retry delay apart, keeping the most accurate reading seen. It
 * stops early once accuracy is 10 or better and returns null on timeout or failure.
 */
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.Services
{
    /// <summary>
    /// Handles location changes.
    /// </summary>
    public partial class LocationInfoProvider : ILocationInfoProvider
    {
        private readonly ILogger<LocationInfoProvider> _logger;
        private readonly IAppInfoProvider _appInfoProvider;
        /// <summary>
        /// Starts pending, so the first GetLocationAsync waits for a real reading. Once completed
        /// it is replaced on each update, so later awaits return the latest reading at once, or
        /// throw after a fault until the next update arrives.
        /// </summary>
        private TaskCompletionSource<LocationInfo> _locationInfoGettingTask = new TaskCompletionSource<LocationInfo>();
        private DateTime _locationLastUpdated;
        /// <summary>
        /// Timeout in seconds for each await in GetLocationAsync; when it elapses, WaitAsync throws
        /// a TimeoutException that the catch block turns into null.
        /// </summary>
        private int _locationTaskLifespanSeconds;
        /// <summary>
        /// Pause between reads in GetLocationAsync, so five reads take at least four of these
        /// delays.
        /// </summary>
        private int _retryDelayMillis;
        private int _locationStaleThresholdSeconds;

        public LocationInfoProvider(ILogger<LocationInfoProvider> logger,
            IAppInfoProvider appInfoProvider,
            int locationStaleThresholdSeconds = 90,
            int locationTaskLifespanSeconds = 30,
            int retryDelayMillis = 1000)
        {
            _logger = logger;
            _appInfoProvider = appInfoProvider;
            _locationTaskLifespanSeconds = locationTaskLifespanSeconds;
            _locationStaleThresholdSeconds = locationStaleThresholdSeconds;
            _retryDelayMillis = retryDelayMillis;
        }

        public void HandleLocationChanged(LocationInfo locationInfo)
        {
            // TrySetResult returns false once the source is completed or faulted, so a fresh
            // completed source is swapped in instead of throwing.
            if (!_locationInfoGettingTask.TrySetResult(locationInfo))
            {
                _locationInfoGettingTask = new TaskCompletionSource<LocationInfo>();
                _locationInfoGettingTask.SetResult(locationInfo);
            }

            _locationLastUpdated = DateTime.UtcNow;

            _appInfoProvider.UpdateLocationData(locationInfo);
        }

        public void HandleListeningFailed(Exception ex)
        {
            // Only a pending source is faulted; if a reading is already held, TrySetException
            // returns false and callers keep getting that reading.
            _locationInfoGettingTask.TrySetException(new GeolocationListeningException(ex.Message, ex));
        }

        public async Task<LocationInfo?> GetLocationAsync(int attemptNum = 0, LocationInfo? mostAccurateAttempt = null)
        {
            try
            {
                var locationInfo = await _locationInfoGettingTask.Task.WaitAsync(TimeSpan.FromSeconds(_locationTaskLifespanSeconds));

                if (mostAccurateAttempt != null)
                {
                    // Lower accuracy values are better: if the earlier best was 12 and this read
                    // is 15, the 12 reading is carried forward.
                    if (locationInfo == null || mostAccurateAttempt.GpsAccuracy < locationInfo.GpsAccuracy)
                    {
                        locationInfo = mostAccurateAttempt;
                    }
                }

                LogInfo(locationInfo);

                // if locationAccuracy good or exceed the delay count (default 4)
                if (locationInfo?.GpsAccuracy <= 10 || 
                    attemptNum >= 4)
                {
                    if (attemptNum > 0 && locationInfo != null)
                    {
                        // attemptNum counts from zero, so attemptNum + 1 is the number of reads
                        // made.
                        _logger.LogInformation("Location accuracy was {accuracy}, after trying {attemptNum} time(s) for < 10m.",
                            locationInfo.GpsAccuracy,
                            attemptNum + 1);
                    }

                    // Returns a new object with only coordinates, altitude and accuracy, so
                    // address fields are dropped; a null reading yields zeros.
                    return new LocationInfo
                    {
                        Longitude = locationInfo?.Longitude ?? 0,
                        Latitude = locationInfo?.Latitude ?? 0,
                        Altitude = locationInfo?.Altitude ?? 0,
                        GpsAccuracy = locationInfo?.GpsAccuracy ?? 0
                    };
                }

                await Task.Delay(_retryDelayMillis);

                // The prefix increment passes the next attempt number, and the best reading so far
                // becomes mostAccurateAttempt for the next comparison.
                return await this.GetLocationAsync(++attemptNum, locationInfo);
            }
            catch (Exception ex)
            {
                // Catches the timeout and the GeolocationListeningException from a faulted source
                // alike; callers only see null.
                _logger.LogAdaptive(ex, "Failed to get location. {message}.", ex.Message);
                return null;
            }
        }

        private void LogInfo(LocationInfo? locationInfo) =>
            _logger.LogDebug("Location {latitude}, {longitude} with accuracy {accuracy}m.", locationInfo?.Latitude, locationInfo?.Longitude, locationInfo?.GpsAccuracy);
    }
}
