/*
 * Joins ToursService and TourDataHelper over the real TourClient and a TourCacheService in a
 * temporary folder, with FakeHttpHandler in place of the tours API. The handler answers GETs with
 * the current _schedule and everything else with _saveStatus; tests change either field to change
 * the next answer. A fetched available tour becomes a local tour through the shared cache, and
 * that tour is then built back into a save request. The tests check the URLs, the token, the
 * fields carried each way, and the exception a 401 raises.
 */
using System.Net;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using NSubstitute;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Contract.SaveTour;
using Qualavo.GuardTours.Versioning;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Helpers;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Tests.Helpers;
using CheckpointType = Qualavo.GuardTours.Contract.Common.Enums.CheckpointType;
using Location = Qualavo.GuardTours.Contract.Model.Location;
using TourRoute = Qualavo.GuardTours.Contract.Common.TourRoute;
using Tour = Qualavo.GuardTours.Contract.Common.Tour;

namespace Qualavo.Mobile.Tests.Shared;

/// <summary>The tour services as the app joins them: ToursService and TourDataHelper over the real TourClient and TourCacheService.</summary>
public class TourTests : IDisposable
{
    /// <summary>
    /// Static ids shared by the schedule builder and the asserts, so checkpoint and task ids can be
    /// matched in results.
    /// </summary>
    private static readonly Guid RouteId = Guid.NewGuid(), GateId = Guid.NewGuid(), DockId = Guid.NewGuid(), TaskId = Guid.NewGuid(), LineageId = Guid.NewGuid();
    /// <summary>
    /// Each test instance gets its own cache folder, which Dispose deletes recursively.
    /// </summary>
    private readonly string _appData = Directory.CreateTempSubdirectory("qualavo-tours").FullName;
    private readonly FakeHttpHandler _server;
    private readonly ToursService _tours;
    private readonly TourDataHelper _tourData;
    /// <summary>
    /// Both fields are read by the handler lambda at request time, so assigning them changes the
    /// next answer.
    /// </summary>
    private HttpStatusCode _saveStatus = HttpStatusCode.OK;
    private GetAvailableToursByScheduleResponseV2 _schedule = Schedule();

    public TourTests()
    {
        _server = new FakeHttpHandler(request => request.Method == HttpMethod.Get
            ? FakeHttpHandler.Json(JsonConvert.SerializeObject(_schedule))
            : new HttpResponseMessage(_saveStatus));
        var storage = Substitute.For<IStorageService>();
        // The token and schedule id 77 become the bearer header and the scheduleId query and body
        // value.
        storage.GetAuthToken().Returns("guard-token");
        storage.GetScheduleId().Returns(77);
        var connectivity = Substitute.For<IConnectivityService>();
        connectivity.IsConnected.Returns(true);
        // The asserted URLs expect this version to appear as 4.0.
        var settings = new GuardToursApiClientSettings { BaseUrl = "http://tours.test/", Tenant = "acme", ApiVersion = QualavoGuardTourApiVersion.LatestApiVersion.ToString() };
        // One cache serves both ToursService and TourDataHelper, so the helper can find the route
        // the service fetched.
        var cache = new TourCacheService(_appData);
        _tours = new ToursService(storage, cache, NullLogger<ToursService>.Instance, Substitute.For<IFileUploadService>(),
            new TourClient(settings, new TokenProvider(storage), new HttpClient(_server)), connectivity);
        _tourData = new TourDataHelper(cache, storage);
    }

    public void Dispose() => Directory.Delete(_appData, true);

    /// <summary>
    /// One route with a 200 m geofence and two checkpoints: Gate, a QR code with one task, and
    /// Dock, NFC with none; one tour available from 08:00 to 09:00 today. tourId and existingTours
    /// let a test present a tour already begun on the server.
    /// </summary>
    private static GetAvailableToursByScheduleResponseV2 Schedule(Guid? tourId = null, IList<Tour>? existingTours = null) => new()
    {
        TourRoutes = [new TourRoute
        {
            Id = RouteId, Name = "Perimeter", WorkOrderLineageId = LineageId,
            GeoFence = new() { Location = new Location { Latitude = 40.7, Longitude = -74.0 }, Radius = 200 },
            Checkpoints =
            [
                new Checkpoint { Id = GateId, Name = "Gate", Type = CheckpointType.QrCode, Tasks = [new CheckpointTask { Id = TaskId, Description = "Check the lock" }] },
                new Checkpoint { Id = DockId, Name = "Dock", Type = CheckpointType.Nfc, Tasks = [] }
            ]
        }],
        ExistingTours = existingTours ?? [],
        Tours = [new TourAvailableV2 { TourRouteId = RouteId, TourRouteName = "Perimeter", TourId = tourId, StartTimeLocal = DateTime.Today.AddHours(8), EndTimeLocal = DateTime.Today.AddHours(9) }]
    };

    [Fact]
    public async Task A_tour_to_start_carries_the_route_geofence_and_due_time_that_the_range_and_expiry_checks_use()
    {
        var available = (await _tours.GetAvailableToursAsync(true)).Single();
        Assert.Equal("http://tours.test/acme/tours/available?scheduleId=77&api-version=4.0", _server.Requests[0].Request.RequestUri!.ToString());

        var tour = _tourData.GetTourForAvailableTour(available);
        // The required completion time is the available tour's end, 09:00.
        Assert.Equal(DateTime.Today.AddHours(9), tour.TourRequiredCompletionDate);
        Assert.Equal((40.7, -74.0, 200), (tour.TourRoute.Latitude, tour.TourRoute.Longitude, tour.TourRoute.Radius));
        Assert.Equal(GuardTours.Contract.Model.TourStatus.Created, tour.Status);
        // Tags keep checkpoint order, and each tag's contents are its checkpoint id as text.
        Assert.Equal([TagType.Qrcode, TagType.Nfc], tour.TourRoute.Tags.Select(t => t.TagType));
        Assert.Equal(GateId.ToString(), tour.TourRoute.Tags[0].TagContents);
        Assert.All(tour.TourRoute.Tags, t => Assert.Null(t.ScannedTimeLocal));

        // a tour already begun on the server comes back with its scans, their places and task answers
        var tourId = Guid.NewGuid();
        var scanned = DateTime.Today.AddHours(8).AddMinutes(5);
        // Reassigning _schedule changes what the next GET returns; the begun tour reuses the
        // current route.
        _schedule = Schedule(tourId, [new Tour
        {
            TourId = tourId, ScheduleId = 77, Route = _schedule.TourRoutes[0], StartTimeLocal = DateTime.Today.AddHours(8),
            CheckpointResults = [new CheckpointResult
            {
                Id = GateId, CheckTimeLocal = scanned, Location = new Location { Latitude = 40.71, Longitude = -74.01 },
                TaskResults = [new CheckpointTaskResult { TaskId = TaskId, Status = GuardTours.Contract.Common.Enums.CheckpointTaskStatus.Completed, CompletionDateLocal = scanned, CheckpointTaskResultFiles = [] }]
            }]
        }]);
        var begun = _tourData.GetTourForAvailableTour((await _tours.GetAvailableToursAsync(true)).Single());
        var gate = begun.TourRoute.Tags.Single(t => t.Id == GateId);
        Assert.Equal(tourId, begun.TourId);
        // The server's latitude 40.71 and longitude -74.01 become the text "40.71,-74.01", and the
        // task result sets the question's status.
        Assert.Equal((scanned, "40.71,-74.01", TagQuestionStatus.Completed), (gate.ScannedTimeLocal, gate.Location, gate.Questions.Single().Status));
        Assert.True(gate.IsCompleted);

        // A route id missing from the cached schedule throws exactly Exception, since
        // Assert.Throws does not accept subclasses.
        Assert.Throws<Exception>(() => _tourData.GetTourForAvailableTour(new TourAvailableV2 { TourRouteId = Guid.NewGuid() }));
    }

    [Fact]
    public async Task Saving_a_tour_posts_its_scans_and_places_with_the_guard_token_and_api_version_and_a_401_fails_the_sync()
    {
        var tour = _tourData.GetTourForAvailableTour((await _tours.GetAvailableToursAsync(true)).Single());
        var gate = tour.TourRoute.Tags[0];
        // Only Gate is scanned; Dock is left untouched.
        gate.ScannedTimeLocal = DateTime.Today.AddHours(8).AddMinutes(3);
        gate.Location = "40.7001,-74.0002";

        await _tours.UpdateTour(_tourData.BuildTour(tour.TourRoute, DateTime.Today.AddHours(8)));

        var (request, body) = _server.Requests.Last();
        Assert.Equal(HttpMethod.Post, request.Method);
        Assert.Equal("http://tours.test/acme/tours?api-version=4.0", request.RequestUri!.ToString());
        Assert.Equal("Bearer guard-token", request.Headers.Authorization!.ToString());
        var sent = JsonConvert.DeserializeObject<SaveTourRequestV2>(body!)!;
        // The schedule id comes from storage and the lineage id from the route.
        Assert.Equal((tour.TourId, 77, LineageId), (sent.Tour.TourId, sent.ScheduleId, sent.WorkOrderLineageId));
        Assert.Equal(GuardTours.Contract.Common.Enums.TourStatus.InProgress, sent.Tour.Status);
        // Single shows that the unscanned Dock is left out of the results.
        var result = sent.Tour.CheckpointResults.Single();
        // The "lat,lon" text is parsed back into numbers.
        Assert.Equal((GateId, 40.7001, -74.0002, false), (result.Id, result.Location.Latitude, result.Location.Longitude, result.IsSkipped));
        Assert.Equal(TaskId, result.TaskResults.Single().TaskId);

        _saveStatus = HttpStatusCode.Unauthorized;
        // A 401 surfaces as a DataSyncException carrying the status code.
        var error = await Assert.ThrowsAsync<DataSyncException>(() => _tours.UpdateTour(sent.Tour));
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
    }
}
