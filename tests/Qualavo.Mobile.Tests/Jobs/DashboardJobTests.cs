using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Plugin.LocalNotification;
using Qualavo.Mobile.Pages;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Tests.Helpers;
using Qualavo.Stubs.Maui;

namespace Qualavo.Mobile.Tests.Jobs;

/// <summary>
/// What Maria reads and opens from her dashboard and its header (J6, J16, J17, J20): the app's layout rendered with
/// MauiProgram's registrations and the dashboard as its page, logged in against the server stand-in.
/// </summary>
public class DashboardJobTests : AppHarness, IAsyncLifetime
{
    /// <summary>
    /// Stays null when a test fails before Dashboard builds the context, so disposal then skips the
    /// sign-out.
    /// </summary>
    private BunitContext? _ui;
    /// <summary>
    /// Its SessionUuid is what SignOut keeps publishing to until no websocket subscriber of that
    /// session is left.
    /// </summary>
    private PinInfo? _pinInfo;

    /// <summary>
    /// The class lists IAsyncLifetime again, so xUnit calls this explicit implementation instead of
    /// the harness's public DisposeAsync; the harness's InitializeAsync still runs as the set-up.
    /// </summary>
    async Task IAsyncLifetime.DisposeAsync()
    {
        if (_ui != null)
        {
            // The sign-out must come before the context is disposed, because it goes through that
            // context's authentication service and the status monitors it started.
            await SignOut(_ui.Services.GetRequiredService<IAuthenticationService>(), _pinInfo?.SessionUuid);
            await _ui.DisposeAsync();
        }

        // The harness cleanup runs last: it disposes the app services, stops the server, resets
        // ServiceUrls and deletes the app-data folder.
        await DisposeAsync();
    }

    /// <summary>Logs in, opens the app and waits for the dashboard.</summary>
    private async Task<IRenderedComponent<MainLayout>> Dashboard()
    {
        await LogIn();
        // The PIN info is fetched through the harness's provider, which shares the server session
        // with the UI context built next; only its SessionUuid is used, at disposal.
        _pinInfo = await Get<IGuardInfoService>().GetPinInfoAsync();
        _ui = Ui();
        _ui.Services.AddSingleton(new ComponentStatePersistenceManager(NullLogger<ComponentStatePersistenceManager>.Instance).State); // the Blazor host's own
        // MainLayout is the component rendered, and DashboardPage is passed in as its Body
        // fragment, as the router would do.
        var app = _ui.Render<MainLayout>(p => p.Add<DashboardPage>(l => l.Body));
        // The banner heading shows the post name only once the PIN info has loaded, so every test
        // starts from a filled-in dashboard; the wait is capped at 10 seconds.
        app.WaitForAssertion(() => Assert.Contains("Lobby Officer", app.Find(".bannerInfo h1").TextContent), TimeSpan.FromSeconds(10));
        return app;
    }

    private static async Task OpenMenuItem(IRenderedComponent<MainLayout> app, string item)
    {
        // The last button in the header's config area opens the menu. The item is then matched on
        // its exact text, and Single fails if there is no such item or more than one.
        await app.FindAll(".header-config button").Last().ClickAsync(new());
        await app.FindAll(".dropdown-item").Single(a => a.TextContent == item).ClickAsync(new());
    }

    [Fact]
    public async Task OfficerInstructionsShowTheSiteInstructionsAndThePostOrders()
    {
        var app = await Dashboard();

        // The button appears only after the data has loaded, so the test waits for it before
        // pressing.
        app.WaitForState(() => app.FindAll("button").Any(b => b.TextContent.Trim() == "View Officer Instructions"), TimeSpan.FromSeconds(10));
        await Press(app, "View Officer Instructions");

        // Before anything is picked, the window shows the site instructions from the seed.
        Assert.Equal("Badge in at the security desk. Keys are in lock box 3.", app.Find(".officerInstructionsWrapper").TextContent.Trim());
        await app.Find("select.officerInstructionsDropDown").ChangeAsync(new ChangeEventArgs { Value = "1" }); // Post Orders
        // the mobile text of each, or its full text where it has none
        Assert.Equal(["Log every visitor; check photo ID.", "Deliveries go to the loading dock between 7:00 and 11:00.", "911 first, then supervisor 212-555-0199."],
            app.FindAll(".post-order-list-item").Select(li => li.TextContent));
    }

    [Fact]
    public async Task DashboardSchedulesRemindersOfTheToursAheadAndTheirOpenToursActionGoesToTours()
    {
        LocalNotificationCenter.Current.CancelAll(); // the app schedules them only while none is pending
        var app = await Dashboard();
        // The reminders are scheduled asynchronously after the dashboard loads, so the test waits
        // until at least one is pending.
        app.WaitForState(() => DeviceState.PendingNotifications.Count > 0, TimeSpan.FromSeconds(10));
        // The app's own tours service supplies the start time, so the expected times follow
        // whatever the seed produces.
        var roofCheck = (await Get<IToursService>().GetAvailableToursAsync()).Single(t => t.TourRouteName == "Roof Check");
        var start = roofCheck.StartTimeLocal;

        // 10 minutes before its start, at its start, then every 10 minutes of its hour; the tour started before now has none
        var reminders = DeviceState.PendingNotifications.Where(n => n.ReturningData == roofCheck.TourRouteId.ToString()).ToList();
        Assert.Equal([start.AddMinutes(-10), start, start.AddMinutes(5), start.AddMinutes(15), start.AddMinutes(25), start.AddMinutes(35), start.AddMinutes(45)],
            reminders.Select(n => n.Schedule.NotifyTime!.Value));
        // Reminders come out in time order, so the first one is the reminder 10 minutes ahead of
        // the start.
        var reminder = reminders[0];
        Assert.Equal(("Upcoming Tour", "You have a tour starting in 10 minutes. Your starting location is Roof Door."), (reminder.Title, reminder.Description));
        // Roof Check has seven reminders, and with the same seven for the other tour that makes 7
        // + 7 = 14.
        Assert.Equal(14, DeviceState.PendingNotifications.Count); // and the same for Lobby Perimeter's tour at 150 minutes

        reminder.Schedule.NotifyTime = DateTime.Now; // its time comes
        Assert.Contains(reminder, DeviceState.ShownNotifications);
        // Each reminder has exactly one action: id 100, titled "Open Tours".
        Assert.Equal([(100, "Open Tours")], DeviceState.NotificationActions(reminder).Select(a => (a.ActionId, a.Title)));
        // The tap runs on the renderer's dispatcher, because it navigates and re-renders
        // components.
        await app.InvokeAsync(() => DeviceState.TapNotification(reminder.NotificationId, 100));

        Assert.EndsWith("/tours", _ui!.Services.GetRequiredService<NavigationManager>().Uri);
        // Tapping also removes the notification from the shown list.
        Assert.DoesNotContain(reminder, DeviceState.ShownNotifications);
    }

    [Fact]
    public async Task SigningOutDropsTheGuardsToursSoTheNextGuardOnTheDeviceLoadsHisOwn()
    {
        var app = await Dashboard();
        // The same service instance is queried before and after the second login; this is how the
        // test shows that the first guard's cached tours were dropped.
        var tours = _ui!.Services.GetRequiredService<IToursService>();
        Assert.True(await tours.HasTours());

        await OpenMenuItem(app, "Sign Out");
        // Sign Out asks for confirmation first; Continue confirms it.
        await Press(app, "Continue");
        var auth = _ui.Services.GetRequiredService<IAuthenticationService>();
        // The customer key stored by the first provisioning is reused, so the device is not
        // provisioned again.
        await auth.Login(Get<IStorageService>().GetCustomerKey(), "4567", Longitude, Latitude, "ABC-D", null, null, ""); // Tom, Loading Dock: a post without tours
        _ui.Services.GetRequiredService<IStorageService>().StorePinInfo((await _ui.Services.GetRequiredService<IGuardInfoService>().GetPinInfoAsync(true))!); // as his dashboard does

        Assert.False(await tours.HasTours());
        Assert.Empty(await tours.GetAvailableToursAsync());
    }

    [Fact]
    public async Task DeviceTestShowsTheGpsPositionDeviceIdAndBuild()
    {
        DeviceState.SetPosition(40.7131, -74.0059, 8);
        var app = await Dashboard();

        await OpenMenuItem(app, "Test Device GPS");

        // The window reports "GPS Working" only once a position has arrived, which may take up to
        // the 10-second wait.
        app.WaitForAssertion(() => Assert.Contains("GPS Working", app.Find(".k-window").TextContent), TimeSpan.FromSeconds(10));
        var platform = _ui!.Services.GetRequiredService<IPlatformInfoService>();
        Assert.False(string.IsNullOrEmpty(platform.DeviceId));
        // Each row pairs a label, its first child, with a value, its second child; the dictionary
        // is keyed by label text such as "Latitude:".
        var rows = app.FindAll(".k-window .row").ToDictionary(r => r.Children[0].TextContent, r => r.Children[1].TextContent);
        // Values appear as given, and the build line combines version and build number, for
        // example "v.1.2 b.34" for version 1.2 and build 34.
        Assert.Equal(("40.7131", "-74.0059", "8", platform.DeviceId, $"v.{platform.VersionNumber} b.{platform.BuildNumber}"),
            (rows["Latitude:"], rows["Longitude:"], rows["Accuracy:"], rows["Device ID:"], rows["Build #:"]));
    }

    [Fact]
    public async Task ContactsLinksCarryThePositionPinAndProvisioningCodeForCustomersWithContacts()
    {
        var app = await Dashboard();

        await OpenMenuItem(app, "Contacts");

        // In the mailto link the spaces are encoded as %20, and %0A%0D separates the post name,
        // the PIN 1234 and the provisioning code ABC-D in the body.
        Assert.Equal(["tel:5555550100,100", "mailto:helpdesk@guardline.example?subject=Lobby%20Officer%20Guard%20Support%20Request&body=Lobby%20Officer%0A%0D1234%0A%0DABC-D"],
            app.FindAll(".k-window a").Select(a => a.GetAttribute("href")));

        // a customer without contacts has no such menu item
        Server.State.Seed.CustomerId = 1001;
        // The seed is changed on the running server, and the PIN info is then refetched with the
        // force flag on the renderer's dispatcher, so the layout re-renders from the new customer
        // id.
        await app.InvokeAsync(() => _ui!.Services.GetRequiredService<IGuardInfoService>().GetPinInfoAsync(true));
        app.WaitForAssertion(() => Assert.DoesNotContain(app.FindAll(".dropdown-item"), a => a.TextContent == "Contacts"));
    }
}
