/*
 * Uploads guard tour state to the server and keeps a local copy of any tour that could not be
 * sent, then retries those copies later. Complete, pause and progress saves each build a tour
 * contract and try one upload if the network is allowed. On failure they may retry once after a
 * login refresh, and otherwise store the contract through the cache service. SyncCachedTours
 * replays stored tours whenever connectivity comes back, and RefreshTours reloads the active tour
 * from the server. Two flags keep uploads and refreshes from overlapping, and a UTC timestamp
 * opens a ten-minute window in which progress and pause saves skip the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Exceptions;
using IAuthenticationService = Qualavo.Mobile.Shared.Services.IAuthenticationService;
using TourRoute = Qualavo.Mobile.Shared.Models.Tours.TourRoute;

namespace Qualavo.Mobile.Services
{
    public class DataSyncService : IDataSyncService, IDisposable
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IGeolocationService _geolocationService;
        private readonly ILogger _logger;
        private readonly ITourCacheService _tourCacheService;
        private readonly ITourDataHelper _tourDataHelper;
        private readonly IStorageService _storageService;
        private readonly IToursService _toursService;
        private readonly IGuardInfoService _guardInfoService;
        private readonly IConnectivityService _connectivityService;
        private readonly IDialogService _dialogService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Set while an upload is running so that a second save goes straight to the cache instead
        /// of calling UpdateTour at the same time; retries get past it because they run inside the
        /// catch block, before the outer finally clears it.
        /// </summary>
        private bool _isSyncingTour;
        /// <summary>
        /// Keeps RefreshTours from running twice at once, and makes SyncCachedTours and
        /// HandleConnectivityChanged stand back while a refresh is running.
        /// </summary>
        private bool _refreshToursInProgress;
        /// <summary>
        /// End of the offline window set after a network failure; nothing in this class clears it,
        /// so once set it is only pushed forward.
        /// </summary>
        private DateTime? _nextAllowedSyncAttemptDateTime;
        public DateTime? NextAllowedSyncAttemptDateTime => _nextAllowedSyncAttemptDateTime;
        private const string SaveTourError = "A connectivity error occurred while trying to save your tour progress. The guard tour will continue in offline mode for the next 10 minutes to avoid disruption.";
        private const string CompleteTourError = "A connectivity error occurred while trying to complete your tour. Your tour completion will attempt to be synced at a later time.";

        public DataSyncService(IAuthenticationService authenticationService,
            IGeolocationService geolocationService, ITourCacheService tourCacheService, ITourDataHelper tourDataHelper,
            IStorageService storageService, IConnectivityService connectivityService, IToursService toursService, IGuardInfoService guardInfoService,
            IDialogService dialogService, IMapper mapper,
            ILogger<DataSyncService> logger, DateTime? nextAllowedSyncAttemptDateTime = null
            )
        {
            _authenticationService = authenticationService;
            _geolocationService = geolocationService;
            _logger = logger;
            _mapper = mapper;
            _tourCacheService = tourCacheService;
            _tourDataHelper = tourDataHelper;
            _storageService = storageService;
            _toursService = toursService;
            _dialogService = dialogService;
            _connectivityService = connectivityService;
            _guardInfoService = guardInfoService;
            _nextAllowedSyncAttemptDateTime = nextAllowedSyncAttemptDateTime;
            // Handlers are attached before the first sync, and both startup calls below are
            // started without being awaited, so the constructor returns before they finish.
            AttachEventHandlers();
            InitializeReporting();
            SyncCachedTours();
        }

        public void Dispose()
        {
            DetachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            // Each recovered connection starts a replay or refresh and also reloads the reporting
            // data.
            _connectivityService.ConnectivityRecovered += HandleConnectivityChanged;
            _connectivityService.ConnectivityRecovered += InitializeReporting;
        }

        private void DetachEventHandlers()
        {
            _connectivityService.ConnectivityRecovered -= HandleConnectivityChanged;
            _connectivityService.ConnectivityRecovered -= InitializeReporting;
        }

        /// <summary>
        /// Replays stored tours if there are any, and reports TourUpdating true then false around
        /// the replay; otherwise it only refreshes tours when no refresh is running and the device
        /// is connected.
        /// </summary>
        private async void HandleConnectivityChanged()
        {
            if (_tourCacheService.GetUnsyncedTourRouteExecutions().Count() > 0)
            {
                _connectivityService.TourUpdating?.Invoke(true);
                await SyncCachedTours();
                _connectivityService.TourUpdating?.Invoke(false);
            }
            else if (!_refreshToursInProgress && _connectivityService.IsConnected)
            {
                await RefreshTours();
            }
        }

        /// <summary>
        /// Shows the alert only when no offline window has been recorded yet; later failures just
        /// push the window forward silently.
        /// </summary>
        private async Task HandleNetworkRequestConnectivityFailure(bool isTourCompleted = false)
        {
            if (!_nextAllowedSyncAttemptDateTime.HasValue)
            {
                await _dialogService.AlertAsync("Connectivity Error",
                    isTourCompleted ? CompleteTourError : SaveTourError);
            }

            // Example: a failure at 12:00 UTC sets the window to 12:10, so progress and pause
            // saves made before 12:10 are only cached.
            _nextAllowedSyncAttemptDateTime = DateTime.UtcNow.AddMinutes(10);
        }

        private bool AreNetworkRequestsAllowed(bool isTourCompletion = false)
        {
            // For a completion the left side is always true, so only connectivity counts. For
            // other saves with no window it is also true. Once a window exists, the right side
            // lets requests through only after the window has ended.
            if ((isTourCompletion == false && _nextAllowedSyncAttemptDateTime.HasValue) == false ||
                (DateTime.UtcNow >= _nextAllowedSyncAttemptDateTime))
            {
                return _connectivityService.IsConnected;
            }

            return false;
        }

        /// <summary>
        /// Queues images only on the first call, because the retry call would queue them again. It
        /// sends the finished tour and clears its stored copy, then replays other stored tours
        /// without a dialog.
        /// </summary>
        public async Task SyncCompleteTour(TourRoute tourRoute, DateTime startDate, bool isRetry = false)
        {
            if (!isRetry)
            {
                _toursService.QueueTourImageUploads(tourRoute);
            }

            // The end time is local DateTime.Now, taken when the contract is built, so a retry
            // reuses the same end time.
            var tourContract = _tourDataHelper.BuildTour<TourRoute>(tourRoute, startDate, DateTime.Now);

            // Completions ignore the offline window but still need a connection and no other
            // upload running; if either check fails the tour is only cached.
            if (AreNetworkRequestsAllowed(true) && (_isSyncingTour == false || isRetry))
            {
                try
                {
                    _isSyncingTour = true;

                    await _toursService.UpdateTour(tourContract);

                    if (_tourCacheService.IsUnsyncedTourRouteExecutionCached(tourRoute.TourId))
                    {
                        _tourCacheService.RemoveUnsyncedTourRouteExecution(tourRoute.TourId);
                    }

                    await SyncCachedTours(false, false);

                }
                catch (DataSyncException ex)
                {
                    // A retry happens only on the first attempt, and only when ShouldRetry
                    // refreshed the login after an Unauthorized response; the retry's own failure
                    // is cached and rethrown there, not here.
                    if (!isRetry && await ShouldRetry(ex))
                    {
                        await SyncCompleteTour(tourRoute, startDate, true);
                    }
                    else
                    {
                        _logger.LogDebug("Failed to sync complete tour. Storing on phone instead. {isRetry} {ex}", isRetry, ex);
                        CacheTourData(tourContract);
                        throw;
                    }
                }
                catch (HttpRequestConnectionException e)
                {
                    // Network errors are not rethrown: the tour is cached and the offline window
                    // starts, so the caller continues as if saved.
                    _logger.LogWarning(e, "Failed to sync completed tour. Network error.");
                    await HandleNetworkRequestConnectivityFailure(isTourCompleted: true);
                    CacheTourData(tourContract);
                }
                catch (Exception e)
                {
                    _logger.LogAdaptive(e, "Failed to sync complete tour. Storing on phone instead.");
                    CacheTourData(tourContract);
                    throw;
                }
                finally
                {
                    _isSyncingTour = false;
                }
            }
            else
            {
                // The contract is cached, so the next SyncCachedTours replays it.
                CacheTourData(tourContract);
            }
        }

        public async Task SyncPauseTour(TourRoute tourRoute, DateTime startDate, bool isRetry = false)
        {
            if (!isRetry)
            {
                _toursService.QueueTourImageUploads(tourRoute);
            }

            // No end date is passed, so the tour stays open on the server; the extra true argument
            // goes to BuildTour as is.
            var tourContract = _tourDataHelper.BuildTour(tourRoute, startDate, null, true);

            if (AreNetworkRequestsAllowed() && (_isSyncingTour == false || isRetry))
            {
                try
                {
                    _isSyncingTour = true;

                    // The existing stored copy is flagged before the upload, so
                    // RemoveCachedTourIfNeeded below deletes it only if it still carries that flag
                    // afterwards.
                    _tourCacheService.MarkUnsyncedTourRouteExecutionForRemoval(tourRoute.TourId);

                    await _toursService.UpdateTour(tourContract);

                    RemoveCachedTourIfNeeded(tourRoute.TourId);
                    await SyncCachedTours(false, false);
                }
                catch (DataSyncException ex)
                {
                    if (!isRetry && await ShouldRetry(ex))
                    {
                        await SyncPauseTour(tourRoute, startDate, true);
                    }
                    else
                    {
                        _logger.LogDebug("Failed to sync paused tour. Storing on phone instead. {isRetry} {ex}", isRetry, ex);
                        CacheTourData(tourContract);
                        throw;
                    }
                }
                catch (HttpRequestConnectionException e)
                {
                    _logger.LogWarning(e, "Failed to sync paused progress. Network error.");
                    await HandleNetworkRequestConnectivityFailure();
                    CacheTourData(tourContract);
                }
                finally
                {
                    _isSyncingTour = false;
                }

                // The toast shows after a success and after a swallowed network failure, but not
                // when an exception is rethrown.
                _dialogService.Toast("Tour Paused");
            }
            else
            {
                CacheTourData(tourContract);
            }
        }

        public async Task SyncTourProgress(TourRoute tourRoute, DateTime startDate, bool showTasksProgressSaved = false, bool isRetry = false)
        {
            if (!isRetry)
            {
                _toursService.QueueTourImageUploads(tourRoute);
            }

            // Progress uses the BuildTour overload that takes only the route and start date.
            var tourContract = _tourDataHelper.BuildTour(tourRoute, startDate);

            if (AreNetworkRequestsAllowed() && (_isSyncingTour == false || isRetry))
            {
                try
                {
                    _isSyncingTour = true;

                    _tourCacheService.MarkUnsyncedTourRouteExecutionForRemoval(tourRoute.TourId);

                    await _toursService.UpdateTour(tourContract);

                    RemoveCachedTourIfNeeded(tourRoute.TourId);
                    await SyncCachedTours(false, false);
                    if (showTasksProgressSaved)
                    {
                        _dialogService.Toast("Task progress saved");
                    }
                }
                catch (DataSyncException ex)
                {
                    if (!isRetry && await ShouldRetry(ex))
                    {
                        await SyncTourProgress(tourRoute, startDate, showTasksProgressSaved, true);
                    }
                    else
                    {
                        _logger.LogDebug($"Failed to sync {(showTasksProgressSaved ? "tasks" : "tour")} progress. Storing on phone instead. {{isRetry}} {{ex}}", isRetry, ex);
                        CacheTourData(tourContract);
                        throw;
                    }
                }
                catch (HttpRequestConnectionException e)
                {
                    _logger.LogWarning(e, "Failed to sync tour progress. Network error.");
                    await HandleNetworkRequestConnectivityFailure();
                    CacheTourData(tourContract);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed to sync tour progress. Storing on phone instead.");
                    CacheTourData(tourContract);
                    throw;
                }
                finally
                {
                    _isSyncingTour = false;
                }
            }
            else
            {
                // Offline saves still show the task toast, so the guard gets the same feedback
                // either way.
                CacheTourData(tourContract);
                if (showTasksProgressSaved)
                {
                    _dialogService.Toast("Task progress saved");
                }
            }
        }

        /// <summary>
        /// Maps the contract to a CachedTour for the unsynced store, and also updates the in-memory
        /// copy so the screen shows the saved state.
        /// </summary>
        private void CacheTourData(Qualavo.GuardTours.Contract.Common.Tour tourContract)
        {
            var newUnsyncedRouteExecution = _mapper.Map<CachedTour>(tourContract);

            _tourCacheService.AddUnsyncedTourRouteExecution(newUnsyncedRouteExecution);

            UpdateInMemoryTourCache(tourContract);
        }

        private void UpdateInMemoryTourCache(Qualavo.GuardTours.Contract.Common.Tour tour)
        {
            _tourCacheService.UpdateCachedTourExecution(tour);

            if (_tourCacheService.ActiveTour != null && _tourCacheService.ActiveTour.TourId == tour.TourId)
            {
                // Tags are saved first and put back onto the route rebuilt from the server
                // contract, so the rebuild keeps the active tour's existing tags.
                var tags = _tourCacheService.ActiveTour.TourRoute.Tags;
                _tourCacheService.ActiveTour.TourRoute = _tourDataHelper.CreateTourRouteFromServerTour(tour);
                _tourCacheService.ActiveTour.TourRoute.Tags = tags;
            }
        }

        /// <summary>
        /// Replays every stored unsynced tour, new-format and legacy. DataSyncExceptions are
        /// collected per tour so that one failure does not stop the rest; together they may trigger
        /// one full retry.
        /// </summary>
        public async Task SyncCachedTours(bool isRetry = false, bool shouldShowDialog = true)
        {
            if (!_connectivityService.IsConnected)
            {
                return;
            }

            // With no cached routes, tours are fetched first. If a refresh was already running,
            // the check below ends this pass.
            if (_tourCacheService.GetCachedTourRoutes().Count() == 0)
            {
                await RefreshTours();
            }

            if (_refreshToursInProgress)
            {
                return;
            }

            try
            {
                var unsyncedTourExecutions = _tourCacheService.GetUnsyncedTourRouteExecutions()?.ToList();
                var legacyUnsyncedTourExecutions = _tourCacheService.GetLegacyUnsyncedTourRouteExecutions()?.ToList();

                // Returns early only when both the new and the legacy lists are null or empty.
                if (unsyncedTourExecutions == null || !unsyncedTourExecutions.Any())
                {
                    if (legacyUnsyncedTourExecutions == null || !legacyUnsyncedTourExecutions.Any())
                    {
                        return;
                    }
                }

                _logger.LogDebug("Syncing {count} cached tours.", unsyncedTourExecutions.Count);
                var failures = new List<DataSyncException>();

                // Any other exception from one tour ends the loop and is handled by the outer
                // catch blocks below.
                foreach (var savedRoute in unsyncedTourExecutions)
                {
                    try
                    {
                        await SyncCachedTour(savedRoute);
                    }
                    catch (DataSyncException e)
                    {
                        _logger.LogWarning("Failed to sync cached tour route. Exception: {ex}; Cached Tour: {savedRoute}", e, savedRoute);
                        failures.Add(e);
                    }
                }

                _logger.LogDebug("Syncing {count} legacy cached tours.", legacyUnsyncedTourExecutions.Count);
                foreach (var savedRoute in legacyUnsyncedTourExecutions)
                {
                    try
                    {
                        // Legacy entries are converted to contracts with their stored start and
                        // end dates before upload.
                        await SyncCachedTour(_tourDataHelper.BuildTour(savedRoute, savedRoute.StartDate,
                            savedRoute.EndDate));
                    }
                    catch (DataSyncException e)
                    {
                        _logger.LogWarning("Failed to sync cached tour route. Exception: {ex}; Cached Tour: {savedRoute}", e, savedRoute);
                        failures.Add(e);
                    }
                }

                // The success dialog is shown only when every tour synced.
                if (failures.Any())
                {
                    throw new AggregateDataSyncException(failures);
                }

                if (shouldShowDialog)
                {
                    await _dialogService.AlertAsync("Offline Progress Synced", "Your offline progress was successfully synced");
                }

            }
            catch (AggregateDataSyncException e)
            {
                // The whole pass runs once more only if this was not already a retry and a login
                // refresh succeeded; otherwise the failures are dropped and stay cached.
                if (await ShouldRetry(e.DataSyncExceptions, isRetry))
                {
                    await SyncCachedTours(true, shouldShowDialog);
                }
            }
            catch (DataSyncException ex)
            {
                _logger.LogError("Failed to sync cached tours. {isRetry} {ex}", isRetry, ex);
            }
            catch (HttpRequestConnectionException e)
            {
                _logger.LogAdaptive(e, "Failed to sync tour progress. Network error.");
                await HandleNetworkRequestConnectivityFailure();
            }
            catch (Exception e)
            {
                _logger.LogAdaptive(e, "Failed to sync cached tours.");
            }
        }

        /// <summary>
        /// Entries are removed from the cache only after UpdateTour returns, so a failed upload
        /// keeps its stored copy.
        /// </summary>
        private async Task SyncCachedTour<T>(T cachedTour) where T : Qualavo.GuardTours.Contract.Common.Tour
        {
            _isSyncingTour = true;
            
            try
            {
                await _toursService.UpdateTour(cachedTour);
            }
            finally
            {
                _isSyncingTour = false;
            }
            _tourCacheService.RemoveUnsyncedTourRouteExecution(cachedTour.TourId);
        }

        /// <summary>
        /// Entry point for the batch retry: a retry pass or an empty failure list never retries.
        /// </summary>
        private async Task<bool> ShouldRetry(List<DataSyncException> failures, bool isRetry)
        {
            return !isRetry && failures.Any() && await ShouldRetry(failures);
        }

        private async Task<bool> ShouldRetry(DataSyncException ex)
        {
            return await ShouldRetry(new List<DataSyncException> { ex });
        }

        /// <summary>
        /// Only an Unauthorized status triggers a retry. It needs a current location, which is
        /// passed to RefreshLogin, and returns true only when the login refresh succeeds; a null
        /// location gives false.
        /// </summary>
        private async Task<bool> ShouldRetry(List<DataSyncException> ex)
        {
            if (ex.Any(x => x.StatusCode == HttpStatusCode.Unauthorized))
            {
                _logger.LogInformation("DataSyncService - DataSyncException thrown for Unauthorized request. Attempting to refresh login. {ex}", ex);
                var location = await _geolocationService.GetLocationAsync();
                if (location != null && await _authenticationService.RefreshLogin(location.Latitude, location.Longitude))
                {
                    _logger.LogInformation("DataSyncService - login successfully refreshed. Retrying failed API operation.");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns at once if a refresh is running, and logs and swallows every error so callers
        /// never see a failure.
        /// </summary>
        public async Task RefreshTours()
        {
            if (!_refreshToursInProgress)
            {
                try
                {
                    _refreshToursInProgress = true;

                    var availableTours = await _toursService.GetAvailableToursAsync(true);

                    // The server copy replaces the active tour only when no unsynced local copy
                    // exists for it, so progress not yet uploaded is not overwritten.
                    if (_tourCacheService.ActiveTour != null &&
                        _tourCacheService.GetCachedUnsyncedTourRouteExecution(_tourCacheService.ActiveTour.TourId) ==
                        null)
                    {
                        var activeTour =
                            availableTours.FirstOrDefault(t => t.TourId == _tourCacheService.ActiveTour.TourId);

                        if (activeTour != null)
                        {
                            _tourCacheService.ActiveTour = _tourDataHelper.GetTourForAvailableTour(activeTour);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.LogAdaptive(e, "Failed to refresh tours. {exception}");
                }
                finally
                {
                    _refreshToursInProgress = false;
                }
            }
        }

        /// <summary>
        /// Fetches the incident template and the guard categories at the same time, at construction
        /// and on each recovered connection; a failure in either is only logged.
        /// </summary>
        private async void InitializeReporting()
        {
            try
            {
                await Task.WhenAll(InitIncidentTemplate(), InitGuardCategories());
            }
            catch (Exception e)
            {
                _logger.LogAdaptive(e, "Failed to load incident template data. {exception}");
            }
        }

        private async Task InitIncidentTemplate()
        {
            var clientId = _storageService.GetClientId();
            var incidentTemplate = await _guardInfoService.GetIncidentTemplate(clientId);

            // A null result leaves the stored template as it was rather than clearing it.
            if (incidentTemplate != null)
            {
                _storageService.SetIncidentTemplate(incidentTemplate);
            }
        }

        private async Task InitGuardCategories()
        {
            var categories = await _guardInfoService.GetGuardCategories();

            if (categories != null)
            {
                _storageService.SaveIncidentCategories(categories);
            }
        }

        /// <summary>
        /// Deletes the stored copy only if it exists and still has the removal flag set before the
        /// upload.
        /// </summary>
        private void RemoveCachedTourIfNeeded(Guid tourId)
        {
            var cachedUnsyncedTourRouteExecution = _tourCacheService.GetCachedUnsyncedTourRouteExecution(tourId);

            if (cachedUnsyncedTourRouteExecution != null && cachedUnsyncedTourRouteExecution.MarkedForRemoval)
            {
                _tourCacheService.RemoveUnsyncedTourRouteExecution(tourId);
            }
        }
    }
}
