/*
 * Converts between the app's tour models and the guard-tour contract types, using routes cached by
 * ITourCacheService and ids from IStorageService. GetTourForAvailableTour turns a scheduled tour
 * into an app Tour. It takes the route and tags from a cached unsynced execution, else a cached
 * server execution, else the cached route definition. BuildTour goes the other way, turning an app
 * TourRoute and its scanned tags into a contract Tour with checkpoint and task results. Both
 * directions need the referenced route to be in the route cache and throw otherwise.
 */
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.Common.Enums;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using ExpectedTours = Qualavo.GuardTours.Contract.Model.ExpectedTours;
using Tour = Qualavo.Mobile.Shared.Models.Tours.Tour;
using TourRoute = Qualavo.Mobile.Shared.Models.Tours.TourRoute;

namespace Qualavo.Mobile.Shared.Helpers;

/// <summary>
/// Keeps no state beyond the two services, so every call reads the caches afresh.
/// </summary>
public class TourDataHelper : ITourDataHelper
{
    private readonly ITourCacheService _tourCacheService;
    private readonly IStorageService _storageService;

    public TourDataHelper(
        ITourCacheService tourCacheService,
        IStorageService storageService)
    {
        _tourCacheService = tourCacheService;
        _storageService = storageService;
    }

    /// <summary>
    /// Creates a tour based on the provided available tour information.
    /// </summary>
    /// <param name="availableTour">The available tour information from the schedule.</param>
    /// <returns>A tour object with the associated route and checkpoint information populated.</returns>
    /// <exception cref="Exception">Thrown when the associated tour route cannot be found.</exception>
    public Tour GetTourForAvailableTour(TourAvailableV2 availableTour)
    {
        // Create new app tour
        Tour appTour = CreateNewAppTour(availableTour);
        
        // Get the tour route from cache
        var tourRoute = _tourCacheService.GetCachedTourRoutes()
            .SingleOrDefault(tr => tr.Id == availableTour.TourRouteId);
            
        // Check for cached server tour
        GuardTours.Contract.Common.Tour? serverTour = null;

        // A null TourId is looked up as Guid.Empty, and these lookups run before the route check
        // below, so they happen even when the method then throws.
        var cachedUnsyncedTourRouteExecution = _tourCacheService.GetCachedUnsyncedTourRouteExecution(availableTour.TourId ?? Guid.Empty);
        var scheduleId = _storageService.GetScheduleId();
        
        if (tourRoute == null)
        {
            throw new Exception($"The associated tour route was not found for the Available Tour's Route Id {availableTour.TourRouteId}");
        }
        
        // The server execution is consulted only when there is no unsynced local execution, so
        // locally recorded progress takes precedence over the server's copy and at most one of the
        // two branches below fills the route.
        if (availableTour.TourId != null && availableTour.TourId != Guid.Empty && cachedUnsyncedTourRouteExecution == null)
        {
            serverTour = _tourCacheService.GetCachedTourExecutions()
                .FirstOrDefault(t => t.TourId == availableTour.TourId.Value);
        }
        
        // Update tour route if found in unsynced cache
        if (cachedUnsyncedTourRouteExecution != null && appTour != null)
        {
            appTour.TourRoute = CreateTourRouteFromServerTour(cachedUnsyncedTourRouteExecution);
            // Tags are rebuilt from the cached route's checkpoints and then overlaid with this
            // execution's results.
            PopulateTagsFromServerTour(appTour, cachedUnsyncedTourRouteExecution, tourRoute);
        }
        
        // Process server tour data if available
        if (serverTour != null && appTour != null)
        {
            appTour.TourRoute = CreateTourRouteFromServerTour(serverTour); 
            // Populate checkpoint results
            PopulateTagsFromServerTour(appTour, serverTour, tourRoute);
        }
        // Create tour route from available tour if no server tour exists
        else if (appTour != null && appTour.TourRoute == null)
        {
            // Reached only when neither execution was found, giving a route whose tags come from
            // the route definition with no scan results.
            appTour.TourRoute = CreateTourRouteFromAvailableTour(availableTour, tourRoute, scheduleId);
            // Aligns the route's TourId with the tour's: with no id on the available tour,
            // CreateNewAppTour and CreateTourRouteFromAvailableTour each call Guid.NewGuid, and
            // with Guid.Empty the route would keep Guid.Empty while the tour got a fresh id.
            appTour.TourRoute.TourId = appTour.TourId;
        }
            
        return appTour;
    }
    
    /// <summary>
    /// Creates a new basic tour object from available tour data
    /// </summary>
    private Tour CreateNewAppTour(TourAvailableV2 availableTour)
    {
        // A missing or empty TourId gets a fresh Guid, so each call for an unstarted tour yields a
        // different id; an Unknown status becomes Created, and any other status is cast across
        // enum types by its numeric value.
        return new Tour
        {
            ActualTourStartDate = availableTour.ActualStartTimeLocal,
            TourId = availableTour.TourId is null || availableTour.TourId == Guid.Empty ? Guid.NewGuid() : availableTour.TourId.Value,
            TourRouteId = availableTour.TourRouteId,
            TourStartDate = availableTour.StartTimeLocal,
            TourRequiredCompletionDate = availableTour.EndTimeLocal,
            Status = availableTour.Status == TourStatus.Unknown ? GuardTours.Contract.Model.TourStatus.Created : (GuardTours.Contract.Model.TourStatus)availableTour.Status,
            Name = availableTour.TourRouteName,
            StartingPoint = availableTour.StartingPoint
        };
    }

    /// <summary>
    /// Creates a TourRoute model from the server's tour data.
    /// </summary>
    public TourRoute CreateTourRouteFromServerTour(GuardTours.Contract.Common.Tour serverTour)
    {
        // The matched expected tour stays null when the server has none; its times, like those of
        // every expected tour below, become short time strings in the current culture, which
        // BuildMatchedExpectedTour later parses back with TimeOnly.Parse.
        ExpectedTours? expectedTours = null;
        if (serverTour.MatchedExpectedTour != null)
        {
            expectedTours = new ExpectedTours
            {
                Days = (GuardTours.Contract.Model.TourDayOfWeek)serverTour.MatchedExpectedTour.Days,
                StartTimeLocal = serverTour.MatchedExpectedTour.StartTimeLocal.ToShortTimeString(),
                EndTimeLocal = serverTour.MatchedExpectedTour.EndTimeLocal.ToShortTimeString()
            };
        }

        // Tags start empty here; callers fill them through PopulateTagsFromServerTour, which
        // expects this route to be assigned to the app tour first.
        return new TourRoute
        {
            TourId = serverTour.TourId,
            TourRouteId = serverTour.Route.Id,
            MatchedExpectedTour = expectedTours,
            WorkOrderLineageId = serverTour.Route.WorkOrderLineageId,
            ScheduleId = serverTour.ScheduleId,
            StartTime = serverTour.StartTimeLocal,
            Order = serverTour.Route.Order,
            Latitude = serverTour.Route.GeoFence.Location.Latitude,
            Longitude = serverTour.Route.GeoFence.Location.Longitude,
            Radius = serverTour.Route.GeoFence.Radius,
            Tags = new List<Tag>(),
            ExpectedTours = serverTour.Route.ExpectedTours.Select(et => new ExpectedTours
            {
                Days = (GuardTours.Contract.Model.TourDayOfWeek)et.Days,
                StartTimeLocal = et.StartTimeLocal.ToShortTimeString(),
                EndTimeLocal = et.EndTimeLocal.ToShortTimeString()
            }).ToArray()
        };
    }

    /// <summary>
    /// Populates tour tags from server tour data.
    /// </summary>
    private void PopulateTagsFromServerTour(Tour appTour, GuardTours.Contract.Common.Tour serverTour, GuardTours.Contract.Common.TourRoute tourRoute)
    {
        // Tags follow the cached route's checkpoint list, not the server's results: a checkpoint
        // with no result still gets a blank tag, and a result whose Id matches no checkpoint is
        // dropped.
        foreach (var checkpoint in tourRoute.Checkpoints)
        {
            var checkpointResult = serverTour.CheckpointResults.FirstOrDefault(cp => cp.Id == checkpoint.Id);
            var tag = CreateTagFromCheckpoint(checkpoint);

            if (checkpointResult != null)
            {
                UpdateTagWithCheckpointResult(tag, checkpointResult);
            }

            appTour.TourRoute.Tags.Add(tag);
        }
    }

    /// <summary>
    /// Creates a Tag object from a Checkpoint.
    /// </summary>
    private Tag CreateTagFromCheckpoint(Checkpoint checkpoint)
    {
        // TagContents holds the checkpoint id as text, and every checkpoint type other than QrCode
        // is treated as Nfc.
        return new Tag
        {
            Id = checkpoint.Id,
            Name = checkpoint.Name,
            TagContents = checkpoint.Id.ToString(),
            TagType = checkpoint.Type == CheckpointType.QrCode ? TagType.Qrcode : TagType.Nfc,
            Questions = checkpoint.Tasks.Select(task => new TagQuestionDto
            {
                Id = task.Id,
                Description = task.Description
            }).ToList()
        };
    }
    
    /// <summary>
    /// Updates a Tag object with data from a CheckpointResult.
    /// </summary>
    private void UpdateTagWithCheckpointResult(Tag tag, CheckpointResult checkpointResult)
    {
        tag.ScannedTimeLocal = checkpointResult.CheckTimeLocal;
        tag.SkipReason = checkpointResult.SkipReason;
        tag.Longitude = checkpointResult.Location.Longitude;
        tag.Latitude = checkpointResult.Location.Latitude;
        tag.GpsAccuracy = checkpointResult.Location.GpsAccuracy;

        // Task results are matched to questions by TaskId; a result with no matching question is
        // ignored, and a matched question's file list is replaced rather than merged.
        foreach (var task in checkpointResult.TaskResults)
        {
            var question = tag.Questions.FirstOrDefault(q => q.Id == task.TaskId);
            if (question != null)
            {
                question.CompletionDateLocal = task.CompletionDateLocal;
                question.SkipReason = task.SkipReason;
                question.Status = (TagQuestionStatus)task.Status;
                question.TaskComments = task.TaskComments;
                question.CheckpointTaskFiles = task.CheckpointTaskResultFiles.Select(f => new GetAvailableToursByScheduleResponse.CheckpointTaskFile
                {
                    Filename = f.Filename,
                    S3Bucket = f.S3Bucket,
                    S3Key = f.S3Key
                }).ToList();
            }
        }
    }

    /// <summary>
    /// Creates a TourRoute model from the available tour data.
    /// </summary>
    private TourRoute CreateTourRouteFromAvailableTour(TourAvailableV2 availableTour, GuardTours.Contract.Common.TourRoute tourRoute, int scheduleId)
    {
        // Unlike the server-tour path, tags come straight from the checkpoints with no results,
        // MatchedExpectedTour is left unset, and the schedule id is the one the caller read from
        // storage.
        return new TourRoute
        {
            TourId = availableTour.TourId ?? Guid.NewGuid(),
            TourRouteId = availableTour.TourRouteId,
            WorkOrderLineageId = tourRoute.WorkOrderLineageId, 
            ScheduleId = scheduleId,
            StartTime = availableTour.StartTimeLocal,
            Order = tourRoute.Order,
            Latitude = tourRoute.GeoFence.Location.Latitude,
            Longitude = tourRoute.GeoFence.Location.Longitude,
            Radius = tourRoute.GeoFence.Radius,
            Tags = tourRoute.Checkpoints.Select(CreateTagFromCheckpoint).ToList(),
            ExpectedTours = tourRoute.ExpectedTours.Select(et => new ExpectedTours
            {
                Days = (GuardTours.Contract.Model.TourDayOfWeek)et.Days,
                StartTimeLocal = et.StartTimeLocal.ToShortTimeString(),
                EndTimeLocal = et.EndTimeLocal.ToShortTimeString()
            }).ToArray()
        };
    }
    
    /// <summary>
    /// Builds a Tour entity from a tour route and timing information.
    /// </summary>
    public GuardTours.Contract.Common.Tour BuildTour<T>(
        T tourRoute, 
        DateTime startDate,
        DateTime? endDate = null, 
        bool? isPaused = null)
        where T : TourRoute
    {
        // Find the server tour route
        var serverTour = _tourCacheService.GetCachedTourRoutes().SingleOrDefault(t => t.Id == tourRoute.TourRouteId);
        
        // The contract Tour's Route is this cached route, so a route missing from the cache cannot
        // be sent.
        if (serverTour == null)
        {
            throw new Exception($"Route not found in cache for Id {tourRoute.TourRouteId}");
        }

        // Both helpers fall back to storage and throw when neither source yields a value, so a
        // tour cannot be built without them.
        var workOrderLineageId = GetWorkOrderLineageId(tourRoute);
        var scheduleId = GetScheduleId(tourRoute);
        var checkpointResults = BuildCheckpointResults(tourRoute);
       
        // isPaused wins over endDate: isPaused true with an end date gives Paused, no flag with an
        // end date gives Completed, and no flag with no end date gives InProgress.
        return new GuardTours.Contract.Common.Tour
        {
            TourId = tourRoute.TourId,
            ScheduleId = scheduleId,
            StartTimeLocal = startDate,
            EndTimeLocal = endDate,
            MatchedExpectedTour = BuildMatchedExpectedTour(tourRoute),
            Status = (isPaused.GetValueOrDefault(false) ? TourStatus.Paused : (endDate.HasValue ? TourStatus.Completed : TourStatus.InProgress)),
            CheckpointResults = checkpointResults,
            Route = serverTour
        };
    }
    
    /// <summary>
    /// Gets the work order lineage ID from the tour route or storage.
    /// </summary>
    private Guid? GetWorkOrderLineageId(TourRoute tourRoute)
    {
        // Guid.Empty on the route counts as unset and falls back to the stored token; a null token
        // throws.
        var workOrderLineageId = tourRoute.WorkOrderLineageId != Guid.Empty 
            ? tourRoute.WorkOrderLineageId 
            : _storageService.GetWorkOrderToken();

        if (workOrderLineageId == null)
        {
            throw new Exception("WorkOrderLineageId Missing");
        }

        return workOrderLineageId;
    }
    
    /// <summary>
    /// Gets the schedule ID from the tour route or storage.
    /// </summary>
    private int GetScheduleId(TourRoute tourRoute)
    {
        // Zero counts as unset on both the route and storage: route 0 with stored 42 gives 42,
        // while route 0 with stored 0 throws.
        var scheduleId = tourRoute.ScheduleId != 0 
            ? tourRoute.ScheduleId 
            : _storageService.GetScheduleId();

        if (scheduleId == 0)
        {
            throw new Exception("ScheduleId Missing");
        }

        return scheduleId;
    }
    
    /// <summary>
    /// Builds the matched expected tour from the tour route.
    /// </summary>
    private GuardTours.Contract.Common.ExpectedTours? BuildMatchedExpectedTour(TourRoute tourRoute)
    {
        if (tourRoute.MatchedExpectedTour == null)
            return null;
            
        // Reverses the ToShortTimeString formatting used when routes are created; TimeOnly.Parse
        // throws a FormatException if a stored string cannot be read in the current culture.
        return new GuardTours.Contract.Common.ExpectedTours
        {
            Days = (TourDayOfWeek)tourRoute.MatchedExpectedTour.Days,
            StartTimeLocal = TimeOnly.Parse(tourRoute.MatchedExpectedTour.StartTimeLocal),
            EndTimeLocal = TimeOnly.Parse(tourRoute.MatchedExpectedTour.EndTimeLocal)
        };
    }
    
    /// <summary>
    /// Builds checkpoint results from tour route tags.
    /// </summary>
    private List<CheckpointResult> BuildCheckpointResults(TourRoute? tourRoute)
    {
        var tourCheckpointResults = new List<CheckpointResult>();
        
        // Only tags with a scan time become checkpoint results; a null route or null tag list
        // yields an empty list.
        foreach (var tag in tourRoute?.Tags?.Where(t => t.ScannedTimeLocal != null) ?? Enumerable.Empty<Tag>())
        {
            // Build task results for this checkpoint
            var taskResults = BuildTaskResults(tag);
            
            // IsSkipped is derived from SkipReason, so a reason that is empty or only whitespace
            // counts as not skipped.
            var checkpointResult = new CheckpointResult
            {
                CheckTimeLocal = tag.ScannedTimeLocal.GetValueOrDefault(DateTime.Now),
                Id = tag.Id,
                Location = new GuardTours.Contract.Model.Location
                {
                    Latitude = tag.Latitude,
                    Longitude = tag.Longitude,
                    GpsAccuracy = tag.GpsAccuracy
                },
                SkipReason = tag.SkipReason,
                IsSkipped = !string.IsNullOrWhiteSpace(tag.SkipReason),
                TaskResults = taskResults
            };
            
            tourCheckpointResults.Add(checkpointResult);
        }
        
        return tourCheckpointResults;
    }

    /// <summary>
    /// Builds task results for a checkpoint tag.
    /// </summary>
    private List<CheckpointTaskResult> BuildTaskResults(Tag tag)
    {
        List<CheckpointTaskResult> results = new();
        // A null tag or a tag without questions yields an empty list; otherwise every question
        // becomes a task result, whether or not it was answered.
        if (tag?.Questions?.Any() == true)
        {
            foreach (var task in tag.Questions)
            {
                var checkpointTaskResultFiles = BuildFileRequests(task);
                results.Add(new CheckpointTaskResult
                {
                    TaskId = task.Id,
                    SkipReason = task.SkipReason,
                    TaskComments = task.TaskComments,
                    CheckpointTaskResultFiles = checkpointTaskResultFiles,
                    CompletionDateLocal = task.CompletionDateLocal,
                    Status = (CheckpointTaskStatus)task.Status
                });
            }
        }

        return results;
    }
    
    /// <summary>
    /// Builds file requests for a task.
    /// </summary>
    private List<CheckpointTaskResultFile> BuildFileRequests(TagQuestionDto question)
    {
        // Replaces null file lists with empty ones on the question itself, so the caller's object
        // changes as a side effect.
        question.CheckpointTaskFiles ??= new();
        question.TaskFiles ??= new();
        // Union drops duplicate names: TaskFiles names a.jpg and b.jpg plus a CheckpointTaskFiles
        // entry b.jpg give a.jpg, b.jpg. Only the names are kept; the S3 bucket and key are not
        // carried over.
        var filenames = question.TaskFiles.Select(f => f.Item1).Union(question.CheckpointTaskFiles.Select(f => f.Filename));
        return filenames.Select(f => new CheckpointTaskResultFile() { Filename = f}).ToList();
    }
}
