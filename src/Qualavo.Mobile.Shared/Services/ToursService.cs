/*
 * Serves tour schedule data through the tour cache service, calling the guard-tours API only when
 * the cache is empty or a reload is forced, and saves tours back to the server. Each read method
 * follows one path: check the cache, call RefreshTourDataForSchedule if needed, then read the
 * cache again, so results come from the cache service. A refresh is skipped silently while
 * offline, whereas UpdateTour throws instead. It also starts uploads of question files not yet
 * recorded on the server and matches a date to a route's expected tour slot.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Contract.Extensions;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Contract.Model;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Tour = Qualavo.GuardTours.Contract.Common.Tour;

namespace Qualavo.Mobile.Shared.Services
{
    public class ToursService : IToursService
    {
        private readonly ITourClient _tourClient;
        private readonly ILogger _logger;
        private readonly IStorageService _storageService;
        private readonly IFileUploadService _fileUploadService;
        private readonly ITourCacheService _tourCacheService;
        private readonly IConnectivityService _connectivityService;
        public ToursService(IStorageService storageService, ITourCacheService tourCacheService,
            ILogger<ToursService> logger, IFileUploadService fileUploadService, ITourClient tourClient, IConnectivityService connectivityService)
        {
            _tourClient = tourClient;
            _logger = logger;
            _storageService = storageService;
            _tourCacheService = tourCacheService;
            _fileUploadService = fileUploadService;
            _connectivityService = connectivityService;
        }

        /// <summary>
        /// Offline with an empty cache the refresh does nothing, so this returns false; an
        /// unsuccessful API response throws DataSyncException from the refresh.
        /// </summary>
        public async Task<bool> HasTours(bool forceReload = false)
        {
            var tours = _tourCacheService.GetCachedAvailableTours();
            var hasTours = tours?.Any() ?? false;

            if (forceReload || !hasTours)
            {
                await RefreshTourDataForSchedule();
                tours = _tourCacheService.GetCachedAvailableTours();
                return tours?.Any() ?? false;
            }
            return hasTours;
        }

        public async Task<IEnumerable<IGrouping<DateTime, TourAvailableV2>>> GetUpcomingToursAsync(bool forceReload = false)
        {
            var tours = await GetAvailableToursAsync(forceReload);
            // Keeps tours starting more than ten minutes from now and groups them by exact start
            // time. Example at 09:00: a 09:05 tour is dropped, two tours at 09:30 form one group
            // and a 09:31 tour forms its own.
            return tours.Where(t => t.StartTimeLocal > DateTime.Now.AddMinutes(10)).GroupBy(t => t.StartTimeLocal);
        }

        public async Task<IList<Tour>> GetToursAsync(bool forceReload = false)
        {
            // An empty cache counts as stale, so an empty schedule is requested again on each
            // call.
            if (!forceReload && _tourCacheService.GetCachedTourExecutions().Count() > 0)
            {
                return _tourCacheService.GetCachedTourExecutions();
            }

            await RefreshTourDataForSchedule();
            return _tourCacheService.GetCachedTourExecutions();
        }

        public async Task<IList<TourAvailableV2>> GetAvailableToursAsync(bool forceReload = false)
        {
            if (!forceReload && _tourCacheService.GetCachedAvailableTours().Count() > 0)
            {
                return _tourCacheService.GetCachedAvailableTours();
            }

            await RefreshTourDataForSchedule();
            return _tourCacheService.GetCachedAvailableTours();
        }

        private async Task RefreshTourDataForSchedule()
        {
            // Offline the cache is left as it was, including any older data.
            if (!_connectivityService.IsConnected)
            {
                return;   
            }
            var scheduleId = _storageService.GetScheduleId();
            Stopwatch sw = Stopwatch.StartNew();
            var response =
                await _tourClient.GetAvailableToursByScheduleAsync(
                    new GetAvailableToursByScheduleRequest { ScheduleId = scheduleId });
            _logger.LogDebug("{callback} took {ms}ms.", $"tourClient.{nameof(_tourClient.GetAvailableToursByScheduleAsync)}", sw.ElapsedMilliseconds);

            // Only a successful response reaches the cache; on failure the earlier contents stay.
            if (!response.IsSuccessful)
            {
                throw new DataSyncException(response);
            }

            _tourCacheService.CacheToursByScheduleResponse(response.Data);
        }

        public void QueueTourImageUploads(TourRoute? tourRoute)
        {
            // Only scanned tags are considered; a null route or tag list yields no uploads.
            foreach (var tag in tourRoute?.Tags?.Where(t => t.ScannedTimeLocal.HasValue) ?? Enumerable.Empty<Tag>())
            {
                if (tag != null && (tag.Questions?.Any() ?? false))
                {
                    foreach (var question in tag.Questions)
                    {
                        var taskFiles = GetNewTaskFiles(question);
                        if (taskFiles.Any())
                        {
                            // One upload is started per question, keyed by tour, tag and question
                            // id; the call is not awaited, so this method does not wait on it.
                            _fileUploadService.StartUploadProcessAsync(taskFiles.Select(f => f.TaskFile),
                                tourRoute.TourId, tag.Id, question.Id);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// A file counts as new when its name is not among the checkpoint file names already
        /// recorded. Example: checkpoint files [a.jpg], task files [a.jpg, b.jpg] gives b.jpg.
        /// </summary>
        private IEnumerable<(string TaskFile, byte[])> GetNewTaskFiles(TagQuestionDto question)
        {
            // Null collections are replaced with empty ones on the question itself, so the
            // caller's object is changed.
            question.CheckpointTaskFiles ??= new();
            question.TaskFiles ??= new();
            var uploadedTaskFileNames = question.CheckpointTaskFiles?.Select(file => file.Filename) ?? new List<string>();
            // The result is lazy and re-evaluated on each enumeration, so the caller's Any() and
            // Select each walk the lists again.
            return question.TaskFiles?.Where(tf => !uploadedTaskFileNames.Contains(tf.Name)) ?? Enumerable.Empty<(string TaskFile, byte[])>();
        }

        public ExpectedTours GetMatchedExpectedTour(DateTime expectedTourDate, TourRoute? tourRoute)
        {
            // Days is tested as a bit set: a slot matches when it contains the mapped weekday bit
            // and its parsed start time equals the date's time of day exactly. Example: Monday
            // 08:00:00 matches a slot that includes Monday and starts at 08:00, but 08:00:30 does
            // not. DateTime.Parse uses the current culture and throws FormatException on text it
            // cannot parse.
            var tourDay = expectedTourDate.DayOfWeek.MapDayOfWeekToTourDayOfWeek();
            var expectedTour = tourRoute?.ExpectedTours?.FirstOrDefault(route => (route.Days & tourDay) == tourDay &&
                                                                                    DateTime.Parse(route.StartTimeLocal)
                                                                                        .TimeOfDay ==
                                                                                    expectedTourDate.TimeOfDay);
            // A null route, no expected tours or no match all end here; when several slots match,
            // the first wins.
            if (expectedTour == null)
            {
                throw new MatchExpectedTourException("Unable to find matching expected tour.");
            }
            return expectedTour;
        }

        public async Task UpdateTour(Tour tour)
        {
            // Saving while offline throws DataSyncException rather than skipping as a refresh
            // does.
            if (!_connectivityService.IsConnected)
            {
                throw new DataSyncException("Connectivity Lost. Cannot update tour.");
            }
            // tour.Route must be non-null, since the lineage id is read from it.
            var request = new GuardTours.Contract.SaveTour.SaveTourRequestV2
            {
                Tour = tour,
                WorkOrderLineageId = tour.Route.WorkOrderLineageId,
                ScheduleId = tour.ScheduleId
            };

            Stopwatch sw = Stopwatch.StartNew();
            ApiClientResponse? response = null;
            try
            {
                response = await _tourClient.SaveTourAsync(request);
            }
            catch (HttpRequestException e) when (!e.StatusCode.HasValue)
            {
                // No status code means no HTTP response arrived; this is rethrown as
                // HttpRequestConnectionException and logged at Information, while other exceptions
                // pass through unchanged.
                var connectionException = new Mobile.Shared.Exceptions.HttpRequestConnectionException(e.Message);
                _logger.LogInformation(connectionException, "SaveTourAsync Error. Connection Error. TourId: {tourId}; ScheduleId: {scheduleId}", tour.TourId, tour.ScheduleId);
                throw connectionException;
            }
            catch (TaskCanceledException e)
            {
                // Any cancellation, including how HttpClient reports a timeout, is treated as a
                // connection failure.
                var connectionException = new Mobile.Shared.Exceptions.HttpRequestConnectionException(e.Message);
                _logger.LogInformation(connectionException, "SaveTourAsync Error. Connection Error. TourId: {tourId}; ScheduleId: {scheduleId}", tour.TourId, tour.ScheduleId);
                throw connectionException; 
            }
            finally
            {
                sw.Stop();
            }

            // Duration is logged only when a call returned; connection failures rethrow before
            // this.
            _logger.LogDebug("{callback} took {ms}ms.", $"tourClient.{nameof(_tourClient.SaveTourAsync)}", sw.ElapsedMilliseconds);
            sw.Stop();

            // response is non-null here because each catch rethrows; a non-success status becomes
            // DataSyncException.
            if (!response.IsSuccessful)
            {
                throw new DataSyncException(response);
            }
        }
    }
}
