/*
 * Runs a guard tour through ExecuteTourPageViewModel as the pages build it, and checks both the
 * view model's tags and what the server saved. StartTour logs in, lists the tours and picks the
 * Lobby Perimeter tour due now. It then makes that tour active in the cache and initializes a
 * fresh view model with a local NavigationManager, and most tests start there. Scans enter through
 * ProcessTagContent, HandleScannedTag or BarcodeScanned, and Until polls for work the view model
 * finishes asynchronously. Network access, position, culture, alerts and photos are driven through
 * DeviceState, while the upload tests build the file upload service directly with a fake storage
 * handler.
 */
using System.Globalization;
using System.Net;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Contract.Extensions;
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Lists;
using Qualavo.Mobile.Shared.Models.Enums;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using Qualavo.Mobile.Tests.Helpers;
using Qualavo.Stubs.Maui;

namespace Qualavo.Mobile.Tests.Jobs;

/// <summary>
/// Executing a guard tour (J9), its offline sync (J13) and the background photo uploads (J14) through the tour page's view
/// model as the app joins it, against the server stand-in: Maria's Lobby Perimeter tour (sequential: Main Entrance QR with
/// two tasks, Mail Room NFC with one, Stairwell B QR).
/// </summary>
public class TourJobTests : AppHarness
{
    /// <summary>
    /// Tag contents of the three checkpoints in route order. Each checkpoint's id equals its string
    /// parsed as a Guid.
    /// </summary>
    private const string Entrance = "c0000000-0000-4000-8000-000000000001", MailRoom = "c0000000-0000-4000-8000-000000000002", Stairwell = "c0000000-0000-4000-8000-000000000003";

    /// <summary>Maria lists her tours and starts the Lobby Perimeter tour due now, as ToursPage and ExecuteTourPage do
    /// (expected so many days before, as a tour whose window opened before midnight is).</summary>
    private async Task<ExecuteTourPageViewModel> StartTour(int expectedDaysBefore = 0)
    {
        await LogIn();
        await Get<ToursPageViewModel>().InitializeAsync();
        // The first tour of that route whose start time has already passed.
        var available = (await Get<IToursService>().GetAvailableToursAsync(true)).First(t => t.TourRouteName == "Lobby Perimeter" && t.StartTimeLocal <= DateTime.Now);
        var tour = Get<ITourDataHelper>().GetTourForAvailableTour(available);
        Get<ITourCacheService>().ActiveTour = tour;
        var page = ActivatorUtilities.CreateInstance<ExecuteTourPageViewModel>(App, new Navigation());
        // The expected date is passed as yyyyMMddHHmmss text. Moving it back by expectedDaysBefore
        // makes the tour expected that many days earlier, for example 1 for the day before.
        await page.Initialize(tour.Name, tour.TourRouteId.ToString(), tour.TourId.ToString(), tour.TourStartDate!.Value.AddDays(-expectedDaysBefore).ToString("yyyyMMddHHmmss"), false);
        return page;
    }

    /// <summary>
    /// The server's record of the tour. Where it may not be saved yet, tests check
    /// Tours.ContainsKey instead.
    /// </summary>
    private Qualavo.GuardTours.Contract.Common.Tour Saved(ExecuteTourPageViewModel page) => Server.State.Tours[page.TourRoute.TourId];

    private static async Task Until(Func<bool> condition)
    {
        // Polls up to 100 times at 100 ms (about 10 s), then asserts once more, so a timeout fails
        // with the condition false.
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public async Task ScannedCheckpointIsSavedWithItsTimeStatusAndPlaceAndOpensItsTasks()
    {
        var page = await StartTour();
        // The position is set just before the scan, so the checkpoint records these coordinates.
        DeviceState.SetPosition(40.7131, -74.0059);

        await page.ProcessTagContent(Entrance);

        var entrance = page.TourRoute.Tags[0];
        // Location is text with a period as the decimal separator and no space.
        Assert.Equal((TagStatus.Scanned, "40.7131,-74.0059"), (entrance.Status, entrance.Location));
        Assert.Equal(["Check that the side doors are locked", "Take a photo of the entrance"], page.QuestionModalVM.Questions!.Select(q => q.QuestionText));
        var result = Saved(page).CheckpointResults.Single();
        Assert.Equal((entrance.Id, entrance.ScannedTimeLocal!.Value, 40.7131, -74.0059, false), (result.Id, result.CheckTimeLocal, result.Location.Latitude, result.Location.Longitude, result.IsSkipped));
        // The check time is local time within the last minute.
        Assert.InRange(result.CheckTimeLocal, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Equal(GuardTours.Contract.Common.Enums.TourStatus.InProgress, Saved(page).Status);
    }

    [Fact]
    public async Task SkippedCheckpointIsSavedAsSkippedAndCheckpointsOutOfOrderAreRefused()
    {
        var page = await StartTour();

        // Stairwell B is third on a sequential tour, so scanning it first is refused and the
        // server has no record of the tour.
        await page.ProcessTagContent(Stairwell);
        Assert.Null(page.TourRoute.Tags[2].ScannedTimeLocal);
        Assert.False(Server.State.Tours.ContainsKey(page.TourRoute.TourId));

        // Skipping the second checkpoint directly is accepted, and its one task is saved as
        // Skipped with it.
        await page.HandleScannedTag(page.TourRoute.Tags[1], skipped: true);

        var mailRoom = page.TourRoute.Tags[1];
        Assert.Equal(TagStatus.Skipped, mailRoom.Status);
        Assert.True(mailRoom.IsCompleted);
        var result = Saved(page).CheckpointResults.Single();
        Assert.Equal((mailRoom.Id, true, mailRoom.SkipReason), (result.Id, result.IsSkipped, result.SkipReason));
        Assert.Equal(GuardTours.Contract.Common.Enums.CheckpointTaskStatus.Skipped, result.TaskResults.Single().Status);
    }

    [Fact]
    public async Task ScansArrivingWhileOneIsHandledAreIgnoredAndTheScanPlaceIsKeptInAnyCulture()
    {
        var page = await StartTour();
        var culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma, so the scan place is checked under it.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            DeviceState.SetPosition(40.7131, -74.0059, accuracy: 20); // the scan waits for a better fix
            // Three scans arrive while the first is still waiting. The repeat of Entrance and the
            // Mail Room scan are dropped, not queued.
            page.BarcodeScanned(Entrance);
            page.BarcodeScanned(Entrance);
            page.BarcodeScanned(MailRoom);
            // Waits until the view model has finished handling the first scan.
            await Until(() => !page.IsHandlingTag);
        }
        finally
        {
            // Culture and position are restored even if an assertion fails, so the rest of the run
            // sees the defaults.
            CultureInfo.CurrentCulture = culture;
            DeviceState.SetPosition(Latitude, Longitude);
        }

        var entrance = page.TourRoute.Tags[0];
        // The coordinates read back equal the ones set, despite the comma culture.
        Assert.Equal((40.7131, -74.0059), (entrance.Latitude, entrance.Longitude));
        Assert.Null(page.TourRoute.Tags[1].ScannedTimeLocal);
    }

    [Fact]
    public async Task TourPageWhoseExpectedDateDoesNotParseShowsAnErrorAlert()
    {
        var tour = (await StartTour()).TourRoute;
        var page = ActivatorUtilities.CreateInstance<ExecuteTourPageViewModel>(App, new Navigation());

        // ToString("s") gives ISO 8601 text with dashes and a T, not the yyyyMMddHHmmss form, so
        // the expected date cannot be parsed.
        var init = page.Initialize("Lobby Perimeter", tour.TourRouteId.ToString(), tour.TourId.ToString(), DateTime.Now.ToString("s"), false);
        await Until(() => init.IsFaulted || DeviceState.Alerts.Any(a => a.Message == "There was an error retrieving your tour details"));
        // Dismissing the alert lets Initialize finish. Awaiting it afterwards makes a faulted task
        // fail the test.
        DeviceState.AnswerAlert(false);
        await init;
    }

    [Fact]
    public async Task TasksOfATourExpectedTheDayBeforeAreSavedWithTodayAsItsMatchedDayAndTheRouteKeepsItsDays()
    {
        var page = await StartTour(expectedDaysBefore: 1);
        await page.ProcessTagContent(Entrance);
        // Selects the first task, a yes/no question typed as bool?, so it can be answered.
        page.QuestionModalVM.TaskSelected((ITagQuestion<bool?>)page.QuestionModalVM.Questions![0]);

        page.QuestionModalVM.HandleAnswerTaskClicked(); // Complete Task
        // The task result must reach the server as Completed before the checkpoint itself is
        // completed.
        await Until(() => Saved(page).CheckpointResults.Single().TaskResults[0].Status == GuardTours.Contract.Common.Enums.CheckpointTaskStatus.Completed);
        var complete = page.SaveQuestions(); // Complete: a later save looks the expected tour up again
        var alerts = new List<string>();
        // Each poll records and dismisses every alert, so no alert can stall the save, and any
        // alert at all fails the check below.
        await Until(() =>
        {
            alerts.AddRange(DeviceState.Alerts.Select(a => a.Message));
            while (DeviceState.AnswerAlert(false)) { }
            return complete.IsCompleted;
        });

        Assert.Empty(alerts);
        // The saved matched day is today's weekday mapped to the tour's day type, not the weekday
        // of the expected date.
        Assert.Equal((int)DateTime.Now.DayOfWeek.MapDayOfWeekToTourDayOfWeek(), (int)Saved(page).MatchedExpectedTour.Days);
        // Every expected tour of the route still reports 127 for Days after the save.
        Assert.All(page.TourRoute.ExpectedTours, expected => Assert.Equal(127, (int)expected.Days));
    }

    [Fact]
    public async Task TourTileRendersBeforeItsTourIsAssigned()
    {
        await using var ui = Ui();

        var tile = ui.Render<GuardTour>();

        // Rendering with no tour assigned must not throw, and the label is then empty.
        Assert.Equal("", tile.Find("label").TextContent);
    }

    [Fact]
    public async Task ProgressMadeOfflineIsSyncedOnceTheConnectionIsBack()
    {
        var page = await StartTour();
        var updating = new List<bool>();
        // Records each TourUpdating flag in the order it is raised.
        Get<IConnectivityService>().TourUpdating += updating.Add;
        await page.ProcessTagContent(Entrance);
        // Refreshing the tours after the first scan lets the available tour be looked up and
        // reopened while offline.
        await Get<IDataSyncService>().RefreshTours();
        var available = (await Get<IToursService>().GetAvailableToursAsync()).Single(t => t.TourId == page.TourRoute.TourId);
        try
        {
            DeviceState.NetworkAccess = NetworkAccess.None;
            // With no network, the Mail Room scan stays on the device: the server still has one
            // result, the route keeps three tags, and the tour is not completing.
            await page.ProcessTagContent(MailRoom);

            Assert.Single(Saved(page).CheckpointResults);
            Assert.Equal(3, page.TourRoute.Tags.Count);
            Assert.False(page.Completing);
            // Reopening the same available tour rebuilds it from the local copy, with the first
            // two tags scanned.
            var reopened = Get<ITourDataHelper>().GetTourForAvailableTour(available).TourRoute.Tags;
            Assert.Equal([true, true, false], reopened.Select(t => t.ScannedTimeLocal.HasValue));

            // Restoring the network starts the sync, which raises an alert. The alert is answered
            // yes, and then TourUpdating is awaited twice.
            DeviceState.NetworkAccess = NetworkAccess.Internet;
            await Until(() => DeviceState.Alerts.Any(a => a.Title == "Offline Progress Synced"));
            DeviceState.AnswerAlert(true);
            await Until(() => updating.Count == 2);
        }
        finally
        {
            // Network access is restored even if an assertion fails, so later code is not left
            // offline.
            DeviceState.NetworkAccess = NetworkAccess.Internet;
        }

        // Both scans, offline and online, end up on the server in scan order.
        Assert.Equal([Guid.Parse(Entrance), Guid.Parse(MailRoom)], Saved(page).CheckpointResults.Select(c => c.Id));
        Assert.Empty(Get<ITourCacheService>().GetUnsyncedTourRouteExecutions());
        // TourUpdating went true, then false, and nothing is left unsynced.
        Assert.Equal([true, false], updating);
    }

    [Fact]
    public async Task ACachedTourTheServerRefusesLeavesLaterProgressBeingSent()
    {
        var page = await StartTour();
        Get<ITourCacheService>().AddUnsyncedTourRouteExecution(new CachedTour { TourId = Guid.NewGuid(), Route = new() }); // of no schedule the server knows
        await Get<IDataSyncService>().SyncCachedTours();

        // A later scan of the active tour is still saved despite the refused cached entry.
        await page.ProcessTagContent(Entrance);

        Assert.Single(Saved(page).CheckpointResults);
    }

    [Fact]
    public void APendingUploadsFileCutShortIsPassedOver()
    {
        // The pending-uploads JSON is cut off mid-string, and loading it must give an empty list
        // rather than throw.
        File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "pending_image_uploads.json"), """[{"Filename":"photo.jp""");

        Assert.Empty(((FileUploadService)Get<IFileUploadService>()).PendingUploads);
    }

    [Fact]
    public async Task AnExpiredUploadUrlRefusedByStorageIsRenewed()
    {
        await LogIn();
        var folder = Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "uploads")).FullName;
        File.WriteAllBytes(Path.Combine(folder, "photo.jpg"), [1, 2, 3]);
        var puts = 0;
        // puts counts the storage requests across calls: the first one is answered Forbidden and
        // every later one OK.
        var storage = new FakeHttpHandler(_ => new HttpResponseMessage(++puts == 1 ? HttpStatusCode.Forbidden : HttpStatusCode.OK)); // the first URL has expired: S3 answers Forbidden
        // Built by hand so that the fake handler receives the storage requests. The same folder is
        // passed for both folder arguments.
        using var uploads = new FileUploadService(Get<ITourClient>(), Get<IConnectivityService>(), Get<IBackgroundTaskService>(), Get<ILogger<FileUploadService>>(), new HttpClient(storage), folder, folder);

        await uploads.StartUploadProcessAsync(["photo.jpg"], Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());

        // The upload leaves the pending list once its second request succeeds.
        await Until(() => uploads.PendingUploads.Count == 0);
        Assert.Equal(2, storage.Requests.Count);
        // The two requests went to different URLs, so the refusal led to a new upload URL being
        // fetched.
        Assert.NotEqual(storage.Requests[0].Request.RequestUri, storage.Requests[1].Request.RequestUri);
    }

    [Fact]
    public async Task TaskPhotoIsUploadedInTheBackgroundAndItsProgressReachesComplete()
    {
        var page = await StartTour();
        var tasks = Get<IBackgroundTaskService>();
        var completed = new TaskCompletionSource<(BackgroundTaskStatus, int, int)>();
        // TaskCompleted carries the final status and the step counts.
        tasks.TaskCompleted += (_, progress) => completed.TrySetResult((progress.Status, progress.CompletedSteps, progress.TotalSteps));
        await page.ProcessTagContent(Entrance);
        var photoTask = page.QuestionModalVM.Questions![1];
        page.QuestionModalVM.TaskSelected((ITagQuestion<bool?>)photoTask);

        // TakePhoto waits for the camera, and DeviceState supplies the photo once one has been
        // requested.
        var photo = page.QuestionModalVM.TakePhoto();
        await Until(() => DeviceState.PhotoRequested != null);
        DeviceState.TakePhoto();
        await photo;
        // Answering the photo task starts the background upload.
        page.QuestionModalVM.HandleAnswerTaskClicked();

        // One step of one, completed, within 10 s.
        Assert.Equal((BackgroundTaskStatus.Completed, 1, 1), await completed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.False(tasks.IsProcessingTasks);
        var filename = photoTask.TaskFiles.Single().Item1;
        var upload = Server.State.Uploads.Values.Single(u => u.Filename == filename);
        // The server holds exactly the bytes of the photo cached under the app data directory.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Environment.GetEnvironmentVariable("QUALAVO_APP_DATA")!, "cache", filename)), upload.Content);

        // Saving after the upload records the file name and the server's storage key on the task
        // result.
        await page.SaveQuestions(true);
        var savedFile = Saved(page).CheckpointResults.Single().TaskResults[1].CheckpointTaskResultFiles.Single();
        Assert.Equal((filename, upload.Key), (savedFile.Filename, savedFile.S3Key));
    }

    /// <summary>
    /// A minimal NavigationManager for the view model, with base and start URIs under a local app
    /// address.
    /// </summary>
    private class Navigation : NavigationManager
    {
        public Navigation() => Initialize("http://app/", "http://app/tours");

        /// <summary>
        /// Resolves the target against the base and records it as Uri, and does nothing else.
        /// </summary>
        protected override void NavigateToCore(string uri, bool forceLoad) => Uri = ToAbsoluteUri(uri).ToString();
    }
}
