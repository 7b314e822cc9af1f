/*
 * Renders the incident report and the supervisor visit page in a context logged in to the
 * in-process server, then submits them. Answers are set either on the question models, through
 * Question and Answer, or through the rendered inputs, selects and buttons. Each test calls
 * LoggedInUi first and disposes the context it returns. Outcomes are read from the server's
 * Incidents, SupervisorVisits and Uploads, or from the error labels on the page. Some tests change
 * the server's seed or the app's settings partway through to make the server refuse. The offline
 * test switches DeviceState's network access off and restores it in a finally block, so later
 * tests are not left offline.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Networking;
using Qualavo.Mobile.Pages;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Tests.Helpers;
using Qualavo.Stubs.Maui;

namespace Qualavo.Mobile.Tests.Jobs;

/// <summary>
/// Incident report and supervisor visit (J11, J12): the IncidentReport component and the /visit page rendered with
/// MauiProgram's registrations, logged in against the server stand-in started in-process.
/// </summary>
public class IncidentJobTests : AppHarness
{
    /// <summary>
    /// The caller owns the returned context; each test disposes it with await using.
    /// </summary>
    private async Task<BunitContext> LoggedInUi()
    {
        await LogIn();
        var ui = Ui();
        // as the dashboard does after the login: the PIN info (the post's work order token) is stored
        ui.Services.GetRequiredService<IStorageService>().StorePinInfo(await ui.Services.GetRequiredService<IGuardInfoService>().GetPinInfoAsync());
        return ui;
    }

    private static IRenderedComponent<IncidentReport> Render(BunitContext ui, Guid? tourRouteId = null, Guid? checkpointId = null)
    {
        // Passing a route and checkpoint ties the report to a tour, as the tour checkpoint's
        // window does; null leaves it unattached.
        var report = ui.Render<IncidentReport>(p => p.Add(r => r.TourRouteId, tourRouteId).Add(r => r.CheckpointId, checkpointId));
        // The questions appear only after the template has been fetched, so rendering waits for
        // the first one.
        report.WaitForState(() => report.FindAll(".question").Count > 0);
        return report;
    }

    /// <summary>
    /// The question is found by its template key among the questions of type T. Single fails if the
    /// key is missing or repeated.
    /// </summary>
    private static T Question<T>(IRenderedComponent<IncidentReport> report, string key) =>
        report.Instance.Questions.OfType<T>().Single(q => ((ITagQuestion)q!).Key == key);

    /// <summary>
    /// The values are set on the models directly, not typed into inputs. Category 2 with type 203
    /// is what the submitted incident's Type is later checked against.
    /// </summary>
    private static void Answer(IRenderedComponent<IncidentReport> report)
    {
        Question<TextTagQuestion>(report, "reportTitle").Answer.Value = "Broken window";
        Question<TextBlockTagQuestion>(report, "description").Answer.Value = "A rock went through the dock window.";
        Question<IncidentTypeTagQuestion>(report, "incidentType").Answer.Value = new IncidentTypeSelection { IncidentCategoryId = 2, IncidentTypeId = 203 };
        Question<NumericTagQuestion>(report, "estimatedLoss").Answer.Value = 350.5m;
    }

    [Fact]
    public async Task TemplateFromTheServerBecomesQuestionsWithTheirTypesAndRequiredFlags()
    {
        await using var ui = await LoggedInUi();

        var questions = Render(ui).Instance.Questions.ToDictionary(q => q.Key);

        // Each entry is a key, the question type built for it, and whether it is required, in the
        // template's order.
        Assert.Equal(
            [("reportTitle", typeof(TextTagQuestion), true), ("callbackPhone", typeof(PhoneNumberTagQuestion), false),
             ("incidentType", typeof(IncidentTypeTagQuestion), false), ("description", typeof(TextBlockTagQuestion), true),
             ("actionsTaken", typeof(TextBlockTagQuestion), false), ("occurredAt", typeof(DateTimeTagQuestion), true),
             ("estimatedLoss", typeof(NumericTagQuestion), false), ("policeCalled", typeof(BooleanTagQuestion), false),
             ("supervisorNotified", typeof(BooleanTagQuestion), false), ("associatedTour", typeof(AssociatedTourTagQuestion), true)],
            questions.Values.Select(q => (q.Key, q.GetType(), q.IsRequired)));
        // This answer is already filled in from the template, before the guard has typed anything.
        Assert.Equal("Describe what you did", questions["actionsTaken"].AnswerValue);
        Assert.Equal(false, questions["supervisorNotified"].AnswerValue);
    }

    [Fact]
    public async Task SubmittedIncidentReachesTheServerWithItsAnswersAndPhoto()
    {
        await using var ui = await LoggedInUi();
        // as from a tour checkpoint's "Report an Incident" window
        var (route, checkpoint) = (Guid.Parse("70000000-0000-4000-8000-000000000001"), Guid.Parse("c0000000-0000-4000-8000-000000000002"));
        var report = Render(ui, route, checkpoint);
        // Because it was opened from a checkpoint, the associated-tour answer is prefilled with
        // that route and only that checkpoint.
        var tour = Question<AssociatedTourTagQuestion>(report, "associatedTour").Answer.Value;
        Assert.Equal(route, tour.TourId);
        Assert.Equal([checkpoint], tour.CheckpointIds);
        Answer(report);
        // Supervisor notified is set by clicking its whole question, and the checkbox by its
        // change event; both must reach the server as "True".
        report.Find("input[type=checkbox]").Change(true);
        await report.FindAll(".question").Single(q => q.TextContent.Trim() == "Supervisor notified").ClickAsync(new());

        await report.Find(".addPhoto").ClickAsync(new());
        var camera = report.FindAll(".configMenu button").First(b => b.TextContent.Contains("Open Camera")).ClickAsync(new());
        report.WaitForState(() => DeviceState.PhotoRequested == PhotoSource.Camera);
        DeviceState.TakePhoto();
        await camera;
        report.WaitForState(() => report.FindAll(".taskImage").Count == 1);
        // The photo bytes the app holds are kept to compare with what the upload stored.
        var photo = report.Instance.ViewModel.Files.Single().FileContent;
        await Press(report, "Report Incident");
        // Submission is asynchronous (upload slot, upload, then the incident), so the test waits
        // up to 10 seconds.
        report.WaitForAssertion(() => Assert.Single(Server.State.Incidents), TimeSpan.FromSeconds(10));

        var incident = Server.State.Incidents.Single();
        // Values are compared as strings: 350.5m arrives as "350.5", and true as "True".
        var fields = incident.Fields.ToDictionary(f => f.Key, f => f.Value?.ToString());
        Assert.Equal(("Broken window", "A rock went through the dock window.", "203", "350.5", "True", "True"),
            (fields["reportTitle"], fields["description"], fields["incidentType"], fields["estimatedLoss"], fields["policeCalled"], fields["supervisorNotified"]));
        Assert.Equal(203, incident.Type);
        var file = Assert.Single(incident.Files);
        // Uploads are keyed by bucket and key joined with "/".
        Assert.Equal(photo, Server.State.Uploads[$"{file.S3Bucket}/{file.S3Key}"].Content);
        // A successful submit clears the stored incident draft.
        Assert.Null(Get<IGuardInfoService>().GetIncidentDraft());
    }

    [Fact]
    public async Task EmptyRequiredAnswerShowsItsMessageAndIsNotSaved()
    {
        await using var ui = await LoggedInUi();
        var report = Render(ui);
        // The same submit is reused for all three attempts below.
        var submit = () => Press(report, "Report Incident");

        await submit();

        // With nothing answered, exactly two required questions report an error.
        Assert.Equal(2, report.FindAll("label.error").Count(l => l.TextContent.Contains("Please answer the question")));
        Assert.Empty(Server.State.Incidents);

        // the app passes an answered report without an incident type (optional in its template); a server that requires it
        // refuses the report, and its message shows on that question
        Answer(report);
        // Only the server's template changes; the rendered report keeps the type optional, so the
        // client lets it through and the server refuses it.
        Server.State.Seed.IncidentTemplate.Single(i => i.Key == "incidentType").IsRequired = true;
        Question<IncidentTypeTagQuestion>(report, "incidentType").Answer.Value = new IncidentTypeSelection { IncidentCategoryId = 2 };
        await submit();
        report.WaitForAssertion(() => Assert.Contains("Incident type is required.", report.Markup), TimeSpan.FromSeconds(10));
        Assert.Empty(Server.State.Incidents);

        // a chosen tour needs its checkpoints, as from a tour checkpoint's incident window
        var tour = Question<AssociatedTourTagQuestion>(report, "associatedTour");
        // This check runs locally: a tour with no checkpoints fails, and adding one checkpoint
        // makes it pass.
        tour.Answer.Value = new AssociatedTourCheckpoints { TourId = Guid.NewGuid() };
        Assert.False(tour.Validate());
        tour.Answer.Value.CheckpointIds.Add(Guid.NewGuid());
        Assert.True(tour.Validate());
    }

    [Fact]
    public async Task ItemWithAnEmptyRequirementsListIsAskedAsATopLevelQuestion()
    {
        await using var ui = await LoggedInUi();
        // With its Requirements list emptied, reportTitle is still asked at the top level, so
        // pressing gives the same two errors as an untouched report.
        Server.State.Seed.IncidentTemplate.Single(i => i.Key == "reportTitle").Requirements = [];
        var report = Render(ui);

        await Press(report, "Report Incident");

        Assert.Equal(2, report.FindAll("label.error").Count(l => l.TextContent.Contains("Please answer the question")));
    }

    [Fact]
    public async Task ChangedCategoryOrTourDropsTheTypeOrCheckpointsOfTheOldOne()
    {
        await using var ui = await LoggedInUi();
        // Each of the two routes gets an under-way tour on the server, bound to the schedule
        // stored at login, so both show up as tours to choose.
        foreach (var route in Server.State.Seed.TourRoutes.Where(r => r.Name is "Lobby Perimeter" or "Roof Check")) // both under way
        {
            var tourId = Guid.NewGuid();
            Server.State.Tours[tourId] = new() { TourId = tourId, ScheduleId = Get<IStorageService>().GetScheduleId(), Route = Server.State.Route(route) };
        }
        await ui.Services.GetRequiredService<IClientSettingsService>().SetupMobileClient("ABC-D"); // the tours' client settings, as the login screen sets them
        var report = Render(ui, Guid.Parse("70000000-0000-4000-8000-000000000001"), Guid.Parse("c0000000-0000-4000-8000-000000000002"));
        Answer(report); // Security, Vandalism
        // Picks the select whose first option is the given placeholder text.
        AngleSharp.Dom.IElement Select(string emptyText) => report.FindAll("select").Single(s => s.QuerySelector("option")?.TextContent == emptyText);
        // Both the "Safety" category option and the "Roof Check" tour option load asynchronously;
        // the test waits until both exist.
        report.WaitForState(() => report.FindAll("option").Count(o => o.TextContent is "Safety" or "Roof Check") == 2, TimeSpan.FromSeconds(10));

        await Select("Select an incident category").ChangeAsync(new ChangeEventArgs { Value = "0" }); // Safety
        var type = Question<IncidentTypeTagQuestion>(report, "incidentType").Answer.Value;
        // A new category keeps its id, 1, and clears the type chosen under the old one to null.
        Assert.Equal((1, null), (type.IncidentCategoryId, type.IncidentTypeId));

        // The option's own value attribute is used, so the test does not depend on the option's
        // position in the list.
        await Select("Select a tour").ChangeAsync(new ChangeEventArgs { Value = report.FindAll("option").Single(o => o.TextContent == "Roof Check").GetAttribute("value") });
        var tour = Question<AssociatedTourTagQuestion>(report, "associatedTour");
        // Switching the tour drops the old checkpoint, which leaves the answer invalid.
        Assert.Empty(tour.Answer.Value.CheckpointIds);
        Assert.False(tour.Validate());
    }

    [Fact]
    public async Task ReportWhosePhotoGetsNoUploadSlotIsNotSavedWithoutIt()
    {
        await using var ui = await LoggedInUi();
        var report = Render(ui);
        Answer(report);
        // The file is added to the view model directly, so no camera flow is needed.
        report.Instance.ViewModel.Files.Add(new IncidentFileDto { Filename = "dock.jpg", FileContent = [1, 2, 3] });
        // The settings object is changed in place, so the report reads the broken URL at submit
        // time.
        var settings = Get<IQualavoMobileSettingsProvider>().GetSettings();
        var slots = settings.S3UploadUrl;
        settings.S3UploadUrl += "-gone"; // the upload-slot request fails

        await Press(report, "Report Incident");
        // Without an upload slot, nothing is sent.
        Assert.Empty(Server.State.Incidents);

        settings.S3UploadUrl = slots;
        await Press(report, "Report Incident");
        // The nested Single checks for one incident that carries one file.
        report.WaitForAssertion(() => Assert.Single(Assert.Single(Server.State.Incidents).Files), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task OfflineIncidentAndVisitAreKeptAsDraftsCountedAndOpenAgain()
    {
        await using var ui = await LoggedInUi();
        // Every count event is recorded in order, so the end of the test shows both rising to 1
        // and falling back to 0.
        var counts = new List<string>();
        var storage = ui.Services.GetRequiredService<IStorageService>();
        storage.DraftIncidentsCountUpdated += c => counts.Add($"incident {c}");
        storage.DraftVisitsCountUpdated += c => counts.Add($"visit {c}");
        // online, the app's start (DataSyncService) caches the template for offline use
        ui.Services.GetRequiredService<IDataSyncService>();
        // The test polls up to 100 times at 100 ms, about 10 seconds, until the template is
        // cached.
        for (var i = 0; i < 100 && storage.GetIncidentTemplateAsync(storage.GetClientId()) == null; i++)
            await Task.Delay(100);
        DeviceState.NetworkAccess = NetworkAccess.None;
        try
        {
            var report = Render(ui);
            Answer(report);
            await Press(report, "Save Draft");
            var visit = ui.Render<SupervisorVisitPage>();
            visit.WaitForState(() => visit.FindAll("input").Count > 0);
            await Press(visit, "Save Draft");
            // An empty visit form shows eight errors, and its first Save Draft does not save a
            // draft.
            Assert.Equal(8, visit.FindAll("label.error").Count);
            var inputs = visit.FindAll("input.k-textbox");
            // The three plain text boxes are filled in page order.
            foreach (var (input, value) in inputs.Zip(["Dana Whitfield", "Raj Patel", "Dock lighting"]))
                input.Input(value);
            visit.Find("input.k-maskedtextbox").Input("646-555-0199");
            foreach (var (select, value) in visit.FindAll("select").Zip(["3", "2", "1"])) // Excellent, Proficient Knowledge, Basic Knowledge
                select.Change(value);
            visit.Find("textarea").Input("Officer alert and in uniform.");
            await Press(visit, "Save Draft");

            // Each draft was counted once, and nothing reached the server while offline.
            Assert.Equal(["incident 1", "visit 1"], counts);
            Assert.Empty(Server.State.Incidents);
            Assert.Empty(Server.State.SupervisorVisits);
        }
        finally
        {
            DeviceState.NetworkAccess = NetworkAccess.Internet;
        }

        var reopened = Render(ui);
        // Reopening the report loads the saved draft's answers.
        Assert.Equal("Broken window", Question<TextTagQuestion>(reopened, "reportTitle").AnswerValue);
        await Press(reopened, "Report Incident");
        reopened.WaitForAssertion(() => Assert.Single(Server.State.Incidents), TimeSpan.FromSeconds(10));
        var reopenedVisit = ui.Render<SupervisorVisitPage>();
        reopenedVisit.WaitForState(() => reopenedVisit.FindAll("input").Count > 0);
        Assert.Equal("Dana Whitfield", reopenedVisit.Instance.SupervisorName.Value);
        // Online again, the reopened visit is submitted from its draft.
        await Press(reopenedVisit, "Report Visit");
        reopenedVisit.WaitForAssertion(() => Assert.Single(Server.State.SupervisorVisits), TimeSpan.FromSeconds(10));

        var sent = Server.State.SupervisorVisits.Single();
        Assert.Equal(("Dana Whitfield", "6465550199"), (sent.Name, sent.CallbackNumber)); // the mask keeps the digits
        Assert.Contains("Officer's Appearance: Excellent", sent.Text);
        // Sending each draft brings its count back to 0.
        Assert.Equal(["incident 1", "visit 1", "incident 0", "visit 0"], counts);
    }
}
