/*
 * Drives the dashboard's punch and broadcast flows and two shift components, with the schedule and
 * punch monitors listening on websockets. OnDashboard logs in and resolves both monitors. It then
 * stores the pin info and republishes probe events until publishing returns true, so a test's own
 * events are not published before the sockets listen. The punch tests clock in through the guard
 * info service and wait, with a 10-second limit, for the monitors' events. The explicit
 * IAsyncLifetime.DisposeAsync signs out with the session kept in _dashboard, then runs the harness
 * cleanup.
 */
using AutoMapper;
using Bunit;
using Qualavo.Events;
using Qualavo.Events.Punch;
using Qualavo.Events.Schedule;
using Qualavo.Mobile.Pages;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Tests.Helpers;
using static Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace Qualavo.Mobile.Tests.Jobs;

/// <summary>
/// The dashboard's shift jobs (J4, J5, J10): GPS punches whose result comes back over the websocket monitors, and the
/// required broadcasts, through the services as MauiProgram joins them against the server stand-in.
/// </summary>
public class ShiftJobTests : AppHarness, IAsyncLifetime
{
    /// <summary>
    /// Coordinates of the Midtown site, far from the harness's default position. The out-of-range
    /// punch is made from here.
    /// </summary>
    private const double MidtownLatitude = 40.7580, MidtownLongitude = -73.9855;
    /// <summary>
    /// Set by OnDashboard. It stays null if a test never reached the dashboard, and sign-out then
    /// gets a null session.
    /// </summary>
    private PinInfo? _dashboard;

    /// <summary>Signs out, which closes the monitors' websockets, before the harness removes the app's data.</summary>
    async Task IAsyncLifetime.DisposeAsync()
    {
        await SignOut(Get<IAuthenticationService>(), _dashboard?.SessionUuid);
        await DisposeAsync();
    }

    /// <summary>Logs in, stores the pin info as the dashboard does (which opens both websockets) and waits until they listen.</summary>
    private async Task<PinInfo> OnDashboard(string pin = "1234")
    {
        await LogIn(pin);
        // The monitors are resolved before the pin info is stored, so they exist when the store
        // opens their websockets.
        Get<IScheduleStatusMonitor>();
        Get<IPunchStatusMonitor>();
        var pinInfo = (await Get<IGuardInfoService>().GetPinInfoAsync(true))!;
        Get<IStorageService>().StorePinInfo(pinInfo);
        // events the monitors read and drop: an unknown status, a punch event that neither failed nor moved the work order
        await Listening(new ScheduleStatusChangeEvent { ScheduleUuid = pinInfo.ScheduleUuid, ScheduleStatus = "-" });
        await Listening(new MobileSessionPunchEvent { SessionUuid = pinInfo.SessionUuid!.Value });
        return _dashboard = pinInfo;
    }

    /// <summary>
    /// Publishes the probe up to 100 times, 100 ms apart (about 10 s), until PublishEventAsync
    /// returns true. After that it returns without failing.
    /// </summary>
    private async Task Listening<T>(T probe) where T : BaseEvent
    {
        for (var i = 0; i < 100 && !await Server.Events.PublishEventAsync("test", probe); i++)
            await Task.Delay(100);
    }

    [Fact]
    public async Task PunchInRangeEndsWithTheStatusPinInfoReturns()
    {
        var before = await OnDashboard();
        var monitor = Get<IScheduleStatusMonitor>();
        var punched = new TaskCompletionSource();
        var statusChanged = new TaskCompletionSource();
        // TrySetResult ignores repeated events, so each source completes on the first one.
        monitor.ClockingStatusChanged += (_, _) => punched.TrySetResult();
        monitor.ScheduleStatusChanged += (_, _) => statusChanged.TrySetResult();
        // Before the punch, the default guard's schedule maps to Tardy.
        Assert.Equal(PostStatusEnum.Tardy, before.ScheduleStatus!.Value.ToPostStatus());

        // The monitor is set to Clocking before the punch, and after the result arrives it is
        // expected back at Init.
        monitor.ClockingStatus = ClockingStatusEnum.Clocking;
        await Get<IGuardInfoService>().ClockIn(new LocationInfo { Latitude = Latitude, Longitude = Longitude });
        // Both the clocking event and the schedule status event must arrive within 10 s, otherwise
        // WaitAsync throws TimeoutException.
        await Task.WhenAll(punched.Task, statusChanged.Task).WaitAsync(TimeSpan.FromSeconds(10));

        var after = (await Get<IGuardInfoService>().GetPinInfoAsync(true))!;
        Assert.Equal(ScheduleStatusType.ClockedIn, after.ScheduleStatus);
        Assert.Equal(after.ScheduleStatus, monitor.ScheduleStatus);
        Assert.Equal(PostStatusEnum.ClockedIn, after.ScheduleStatus!.Value.ToPostStatus());
        Assert.Equal(ClockingStatusEnum.Init, monitor.ClockingStatus);

        // the dashboard gets the last clock, the inbound number and the clock-out slider from it
        var dashboard = Get<IMapper>().Map(after, new DashboardPage());
        Assert.True(dashboard.IsClockedIn);
        Assert.Equal((ClockTypeEnum.In, false), (dashboard.ClockLast!.Type, dashboard.ClockLast.IsStatusCheck));
        Assert.Equal("+1 212 555 0100", dashboard.InboundPhoneNumber);
        // After a clock-in, the slider offers ClockOut.
        Assert.Equal(ClockingTypeEnum.ClockOut, dashboard.ClockTypeOverride);
    }

    [Fact]
    public async Task PunchOutOfRangeRaisesPunchFailedWithTheDistanceAndAnInvalidSessionAsksForANewLogin()
    {
        var pinInfo = await OnDashboard();
        var failures = new List<PunchFailure>();
        var failed = new TaskCompletionSource();
        // Failures are collected in arrival order, so the later session failure can be read by
        // index.
        Get<IPunchStatusMonitor>().PunchFailed += f => { failures.Add(f); failed.TrySetResult(); };

        // The punch from Midtown is refused for distance. The failure arrives over the punch
        // websocket, not from ClockIn itself.
        await Get<IGuardInfoService>().ClockIn(new LocationInfo { Latitude = MidtownLatitude, Longitude = MidtownLongitude });
        await failed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        var outOfRange = Assert.Single(failures);
        Assert.Equal("Out of range", outOfRange.Title);
        // The distance must be four digits starting with 5, that is 5000 to 5999 meters.
        Assert.Matches(@"^You are 5\d{3} meters from Harbor Tower; punches are accepted within 150 meters\.$", outOfRange.FailureReason);
        // GpsInfo carries the post's coordinates, here the harness default position, together with
        // the 150 m tolerance.
        Assert.Equal((Latitude, Longitude, 150.0), (outOfRange.GpsInfo.Latitude!.Value, outOfRange.GpsInfo.Longitude!.Value, outOfRange.GpsInfo.Tolerance!.Value));
        Assert.False(outOfRange.ForceReauthentication);
        // The refused punch leaves no clock on the server.
        Assert.Empty((await Get<IGuardInfoService>().GetPinInfoAsync(true))!.AllClocks);

        // A fresh source is needed because the first one has already completed.
        failed = new TaskCompletionSource();
        // The event is published straight to the session with no punch behind it, to show how a
        // non-retryable failure becomes a PunchFailure.
        await Server.Events.PublishEventAsync("test", new MobileSessionPunchEvent
        {
            SessionUuid = pinInfo.SessionUuid!.Value, PunchResult = MobileSessionPunchEvent.PunchResultEnum.NonRetryable,
            FailureTitle = "Invalid session", FailureReason = "Your session is no longer valid.",
        });
        await failed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // The monitor appends "Please log in again." to the reason and sets ForceReauthentication,
        // and attaches no GPS info.
        Assert.Equal(("Your session is no longer valid. Please log in again.", true), (failures[1].FailureReason, failures[1].ForceReauthentication));
        Assert.Null(failures[1].GpsInfo);
    }

    [Fact]
    public void DirectionsToAShiftWithoutCoordinatesMarkTheGuardsPosition()
    {
        using var ui = Ui();
        // The destination has only a tolerance and no coordinates, so the one marker listed is the
        // guard's current position, shown draggable.
        var directions = ui.Render<DirectionsToDestination>(p => p
            .Add(d => d.CurrentLocation, new LocationInfo { Latitude = Latitude, Longitude = Longitude }).Add(d => d.Destination, new GpsInfo { Tolerance = 150 }));

        directions.WaitForAssertion(() => Assert.Contains("Marker at 40.712800, -74.006000 (images/locationMarker.svg), draggable", directions.FindAll(".google-map-overlays li").Select(li => li.TextContent)));
    }

    [Fact]
    public void ShiftDetailsCountTheTimeOnPostOfEachCopyAndOfPunchesThatComeLater()
    {
        using var ui = Ui();
        var now = DateTime.UtcNow;
        // Builds a punch the given number of minutes before a shared now, taking its local time
        // from the same UTC instant.
        ClockClass Clock(ClockTypeEnum type, int minutesAgo) => new() { Type = type, TimeUtc = now.AddMinutes(-minutesAgo), TimeLocal = now.AddMinutes(-minutesAgo).ToLocalTime() };
        // Two separate ShiftDetails are rendered with the same single clock-in from 5 minutes ago.
        var shown = new[] { 0, 1 }.Select(_ => ui.Render<ShiftDetails>(p => p.Add(d => d.AllClocks, [Clock(ClockTypeEnum.In, 5)]).Add(d => d.IsEmployee, true))).ToList();
        // Reads the value cell of the row labelled Time on post. Single throws if that row is
        // missing or appears twice.
        static string TimeOnPost(IRenderedComponent<ShiftDetails> details) => details.FindAll(".row").Single(r => r.Children[0].TextContent == "Time on post").Children[1].TextContent;

        foreach (var details in shown) // both count, each with its own timer
            details.WaitForAssertion(() => Assert.Equal("5 minutes", TimeOnPost(details)), TimeSpan.FromSeconds(5));

        // a clock-out and a new clock-in: the hour before the break counts too
        shown[0].Render(p => p.Add(d => d.AllClocks, [Clock(ClockTypeEnum.In, 5), Clock(ClockTypeEnum.Out, 10), Clock(ClockTypeEnum.In, 70)]));
        // Clocks are listed newest first. In at 70 to Out at 10 gives 60 minutes, and the open In
        // at 5 adds 5, so the total is 1h 5m.
        shown[0].WaitForAssertion(() => Assert.Equal("1h 5m", TimeOnPost(shown[0])), TimeSpan.FromSeconds(5));

        // a clock-out after the last clock-in: the finished punches only, and the count stops
        shown[1].Render(p => p.Add(d => d.AllClocks, [Clock(ClockTypeEnum.Out, 2), Clock(ClockTypeEnum.In, 5)]));
        // In at 5 to Out at 2 gives 3 minutes, and since the Out is the latest punch the count no
        // longer grows.
        shown[1].WaitForAssertion(() => Assert.Equal("3 minutes", TimeOnPost(shown[1])), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task AcknowledgedBroadcastsLeaveTheIncompleteListAndDoNotComeBack()
    {
        await LogIn();
        // Fetching the pin info loads the broadcasts that the service then lists.
        await Get<IGuardInfoService>().GetPinInfoAsync(true);
        var broadcasts = Get<IBroadcastsService>();

        // Both audio broadcasts are incomplete, but only the required video counts.
        var (audio, video) = broadcasts.GetIncompleteBroadcasts();
        Assert.Equal(["a-1", "a-2"], audio.Select(a => a.Id));
        Assert.Equal(["v-1"], video.Select(v => v.Id)); // the required one only

        // Acknowledging and then refetching the pin info shows that the acknowledgements survive a
        // reload.
        broadcasts.AcknowledgeBroadcast("a-1");
        broadcasts.AcknowledgeBroadcast("v-1");
        await Get<IGuardInfoService>().GetPinInfoAsync(true);

        (audio, video) = broadcasts.GetIncompleteBroadcasts();
        Assert.Equal(["a-2"], audio.Select(a => a.Id));
        Assert.Empty(video);
        // The acknowledged audio stays in the full list, flagged, and only leaves the incomplete
        // list.
        Assert.True(broadcasts.GetAudioBroadcasts().Single(a => a.Id == "a-1").IsAcknowledged);
    }
}
