// Stand-in for the Qualavo guard tours API (what Qualavo.GuardTours.Client.TourClient calls): available tours of a
// schedule, saving a tour (upsert by TourId) and presigned upload URLs for tour task photos; plus its version info.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.Common.Enums;
using Qualavo.GuardTours.Contract.Extensions;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Contract.GetTourTaskImageUploadUrls;
using Qualavo.GuardTours.Contract.SaveTour;

namespace QualavoServer;

public static class GuardToursApi
{
    public static void Map(WebApplication app, QualavoServerHost host)
    {
        var state = host.State;
        var seed = state.Seed;

        app.Use(async (context, next) =>
        {
            var versions = seed.GuardToursApiVersions;
            context.Response.Headers["api-supported-versions"] = string.Join(", ", versions.Supported);
            context.Response.Headers["api-deprecated-versions"] = string.Join(", ", versions.Deprecated.Keys);
            string asked = context.Request.Query["api-version"].FirstOrDefault() ?? context.Request.Headers["api-version"].FirstOrDefault();
            if (!string.IsNullOrEmpty(asked) && !versions.Supported.Contains(asked) && !versions.Deprecated.ContainsKey(asked))
            {
                await Json.Result(MobileApi.Errors("api-version", $"The API version '{asked}' is not supported."), Json.Pascal, 400).ExecuteAsync(context);
                return;
            }

            await next();
        });

        app.MapGet("/version-info", () => Json.Result(seed.GuardToursApiVersions.Deprecated.ToList(), Json.Pascal));

        var api = app.MapGroup("/{tenant}/tours");
        api.AddEndpointFilter(async (context, next) =>
        {
            var http = context.HttpContext;
            if ((string)http.Request.RouteValues["tenant"] != seed.Tenant)
            {
                return Results.NotFound();
            }

            if (MobileApi.Authenticate(http, state) == null)
            {
                return Results.Unauthorized();
            }

            return await next(context);
        });

        api.MapGet("/available", (int scheduleId) =>
        {
            var schedule = state.Schedule(scheduleId);
            if (schedule == null)
            {
                return Results.NotFound();
            }

            var routes = seed.TourRoutes.Where(r => r.PositionId == schedule.PositionId).Select(state.Route).ToList();
            var existing = state.Tours.Values.Where(t => t.ScheduleId == scheduleId).ToList();
            var tours = new List<TourAvailableV2>();
            foreach (var route in routes)
            {
                var startingPoint = seed.TourRoutes.Single(r => r.Id == route.Id).StartingPoint;
                foreach (var expected in route.ExpectedTours.Where(e => e.Days.HasFlag((TourDayOfWeek)Window(e, schedule).Start.DayOfWeek.MapDayOfWeekToTourDayOfWeek())))
                {
                    var (start, end) = Window(expected, schedule);
                    var saved = existing.FirstOrDefault(t => t.Route.Id == route.Id && t.MatchedExpectedTour?.StartTimeLocal == expected.StartTimeLocal);
                    tours.Add(new TourAvailableV2
                    {
                        TourRouteId = route.Id,
                        TourRouteName = route.Name,
                        TourId = saved?.TourId,
                        Status = saved?.Status ?? TourStatus.Created,
                        StartTimeLocal = start,
                        ActualStartTimeLocal = saved?.StartTimeLocal,
                        EndTimeLocal = saved?.EndTimeLocal ?? end,
                        StartingPoint = startingPoint,
                    });
                }
            }

            return Json.Result(new GetAvailableToursByScheduleResponseV2 { TourRoutes = routes, ExistingTours = existing, Tours = tours }, Json.Pascal);
        });

        api.MapPost("", async (HttpRequest request) =>
        {
            var save = await Json.ReadAsync<SaveTourRequestV2>(request);
            if (save?.Tour == null || save.Tour.TourId == Guid.Empty || state.Schedule(save.ScheduleId) == null ||
                !seed.TourRoutes.Any(r => r.Id == save.Tour.Route?.Id))
            {
                return Json.Result(MobileApi.Errors("tour", "A tour of a known schedule and route is required."), Json.Pascal, 400);
            }

            save.Tour.ScheduleId = save.ScheduleId;
            var schedule = state.Schedule(save.ScheduleId);
            save.Tour.MatchedExpectedTour ??= state.Route(seed.TourRoutes.Single(r => r.Id == save.Tour.Route.Id)).ExpectedTours
                .FirstOrDefault(e => Window(e, schedule).Start <= save.Tour.StartTimeLocal && save.Tour.StartTimeLocal <= Window(e, schedule).End);
            state.Tours[save.Tour.TourId] = save.Tour;
            JoinUploads(state, save.Tour);
            return Results.Ok();
        });

        api.MapPost("/task-image-upload-urls", async (HttpRequest request) =>
        {
            var urls = await Json.ReadAsync<GetTourTaskImageUploadUrlsRequest>(request);
            var response = new GetTourTaskImageUploadUrlsResponse { FileUploadUrls = new Dictionary<string, string>() };
            foreach (var filename in urls?.Filenames ?? [])
            {
                var upload = MobileApi.Issue(state, "qualavo-tour-tasks", $"{seed.Tenant}/tours/{urls.TourId}/{urls.CheckpointId}/{urls.TaskId}/{filename}");
                upload.TourId = urls.TourId;
                upload.CheckpointId = urls.CheckpointId;
                upload.TaskId = urls.TaskId;
                upload.Filename = filename;
                response.FileUploadUrls[filename] = MobileApi.PresignedUrl(host, upload);
            }

            return Json.Result(response, Json.Pascal);
        });
    }

    /// <summary>Joins the tour's task files to their uploaded objects, whichever of the two arrives first.</summary>
    public static void JoinUploads(ServerState state, Tour tour)
    {
        foreach (var file in tour.CheckpointResults.SelectMany(c => c.TaskResults ?? []).SelectMany(t => t.CheckpointTaskResultFiles ?? []))
        {
            var upload = state.Uploads.Values.FirstOrDefault(u => u.TourId == tour.TourId && u.Filename == file.Filename && u.Content != null);
            if (upload != null)
            {
                file.S3Bucket = upload.Bucket;
                file.S3Key = upload.Key;
            }
        }
    }

    /// <summary>The expected tour's window in the schedule's shift: on the day the shift starts, or the next day for a time of day before its start.</summary>
    private static (DateTime Start, DateTime End) Window(ExpectedTours expected, Schedule schedule)
    {
        var shiftStart = schedule.StartUtc.ToLocalTime();
        var start = DateTime.SpecifyKind(shiftStart.Date, DateTimeKind.Unspecified).Add(expected.StartTimeLocal.ToTimeSpan())
            .AddDays(expected.StartTimeLocal < TimeOnly.FromDateTime(shiftStart) ? 1 : 0);
        return (start, start.Add(expected.EndTimeLocal - expected.StartTimeLocal));
    }
}
