/*
 * Exercises login and sign-out end to end. Each test either provisions a device and drives the
 * authentication service, or renders the Login component and works its inputs and buttons. It then
 * checks the results against the storage service, the application state and the server's recorded
 * state. Storage is read after each step to show what a refusal or a sign-out keeps or removes.
 * The last test edits the server's seeded deprecation dates between two calls, and the second call
 * reflects the change.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Authentication;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Tests.Helpers;
using Qualavo.Stubs.Maui;

namespace Qualavo.Mobile.Tests.Jobs;

/// <summary>
/// Provisioning, PIN login, taking over a shift, sign out and the version expiration date (J1, J2, J3, J19, J21) through
/// the services and the login screen as MauiProgram joins them, against the server stand-in started in-process.
/// </summary>
public class LoginJobTests : AppHarness
{
    [Fact]
    public async Task ProvisionedDeviceLogsInWithPinAndSignsOut()
    {
        // Provision registers the device first, and its CustomerKey is what every Login call below
        // authenticates with.
        var provisioning = await Provision();
        var auth = Get<IAuthenticationService>();
        var storage = Get<IStorageService>();

        // Login takes longitude before latitude, as the on-site call further down confirms by
        // passing the site's longitude first.
        var result = await auth.Login(provisioning.CustomerKey, "1234", Longitude, Latitude, "ABC-D", null, null, "");

        Assert.Equal(LoginResultEnum.Success, result.Status);
        Assert.True(auth.IsAuthenticated());
        Assert.True(Get<ApplicationStateService>().IsLoggedIn);
        // A successful PIN login stores the company domain, customer key, PIN and employee flag
        // together.
        Assert.Equal(("ABC-D", provisioning.CustomerKey, "1234", true), (storage.GetCompanyDomain(), storage.GetCustomerKey(), storage.GetGuardPin(), storage.GetIsEmployee()));
        Assert.Equal("Maria Lopez", (await Get<IGuardInfoService>().GetPinInfoAsync()).EmployeeName);
        // RefreshLogin takes latitude first, the reverse of Login, and must succeed with the
        // credentials just stored.
        Assert.True(await auth.RefreshLogin(Latitude, Longitude));

        // LogOut removes the token and PIN, while the assertions after it show that the company
        // domain is kept.
        auth.LogOut();

        Assert.False(auth.IsAuthenticated());
        Assert.False(Get<ApplicationStateService>().IsLoggedIn);
        Assert.Null(storage.GetAuthToken());
        Assert.Null(storage.GetGuardPin());
        Assert.Equal("ABC-D", storage.GetCompanyDomain());
    }

    [Fact]
    public async Task AClearedTokenExpirationIsGoneAtOnceAndOneSetRightAfterStays()
    {
        var storage = Get<IStorageService>();
        var expiration = new DateTime(2030, 1, 2, 3, 4, 5);
        storage.SetExpirationDate(expiration.AddHours(-1));

        // The cleared value is read at once, and the 200 ms wait gives any pending write from the
        // clear time to finish. The final read must still see the new date, so a late clear would
        // show up here as null.
        storage.SetExpirationDate(null);
        var cleared = storage.GetExpirationDate();
        storage.SetExpirationDate(expiration);
        await Task.Delay(200);

        Assert.Null(cleared);
        Assert.Equal(expiration, storage.GetExpirationDate());
    }

    [Fact]
    public async Task WrongPinIsRefusedAndNothingIsStored()
    {
        var provisioning = await Provision();
        var auth = Get<IAuthenticationService>();
        var storage = Get<IStorageService>();

        // The server refuses this PIN, and nothing may be written: not even the company domain,
        // which sign-out keeps.
        var result = await auth.Login(provisioning.CustomerKey, "9999", Longitude, Latitude, "ABC-D", null, null, "");

        Assert.Equal(LoginResultEnum.InvalidPin, result.Status);
        Assert.False(auth.IsAuthenticated());
        Assert.Null(storage.GetAuthToken());
        Assert.Null(storage.GetCompanyDomain());
        Assert.False(Get<ApplicationStateService>().IsLoggedIn);
    }

    [Fact]
    public async Task SeveralSchedulesAreListedAndAFarOneNeedsTheGuardOnSite()
    {
        var provisioning = await Provision();
        var auth = Get<IAuthenticationService>();

        // This PIN's guard has two schedules, so a call without a chosen schedule returns
        // MultipleSchedules and lists them instead of logging in.
        var result = await auth.Login(provisioning.CustomerKey, "2345", Longitude, Latitude, "ABC-D", null, null, "");

        Assert.Equal(LoginResultEnum.MultipleSchedules, result.Status);
        Assert.Equal(["Harbor Tower Garage", "Midtown Plaza"], result.EmployeeSchedules.Select(s => s.LocationName));
        // The last listed schedule, Midtown Plaza, is passed as the chosen schedule on the next
        // call.
        var midtown = result.EmployeeSchedules.Last().EmployeeScheduleId;

        var away = await auth.Login(provisioning.CustomerKey, "2345", Longitude, Latitude, "ABC-D", midtown, null, "");

        Assert.Equal(LoginResultEnum.GpsOutOfBounds, away.Status);
        // The refusal carries the site's coordinates and the guard's distance from it, which here
        // is between 5000 and 6000.
        Assert.Equal((40.7580, -73.9855), (away.Gps.Latitude, away.Gps.Longitude));
        Assert.InRange(away.Gps.Distance!.Value, 5000, 6000);
        Assert.False(auth.IsAuthenticated());

        // Passing the site's own coordinates (longitude first) puts the guard on site, so the
        // login succeeds and stores the chosen schedule.
        var onSite = await auth.Login(provisioning.CustomerKey, "2345", -73.9855, 40.7580, "ABC-D", midtown, null, "");

        Assert.Equal(LoginResultEnum.Success, onSite.Status);
        Assert.Equal(midtown, Get<IStorageService>().GetEmployeeScheduleId());
    }

    [Fact]
    public async Task UnscheduledGuardTakesOverTheOpenShiftWithThePositionsTakeoverPin()
    {
        await using var ui = Ui();
        // The position is set before rendering, so the login screen reads it when it asks for GPS.
        DeviceState.SetPosition(Latitude, Longitude);
        var loggedIn = false;
        var login = ui.Render<Login>(p => p.Add(l => l.LoggedIn, () => loggedIn = true));
        // Each input box takes one character, and Zip stops at whichever of the boxes or the
        // string runs out first.
        foreach (var (input, character) in login.FindAll("input").Zip("ABCD3456"))
            input.Input(character.ToString());

        await Press(login, "Continue");
        // The first Continue finds no schedule for this guard and offers a takeover. The wait
        // allows up to 10 s for the server round trip.
        login.WaitForAssertion(() => Assert.Contains("You are not scheduled at this time. Would you like to takeover a shift?", login.Markup), TimeSpan.FromSeconds(10));
        await Press(login, "Continue");
        // Only inputs that are not disabled receive the takeover PIN.
        foreach (var (input, character) in login.FindAll("input:not([disabled])").Zip("5004"))
            input.Input(character.ToString());
        await Press(login, "Continue");
        login.WaitForState(() => login.FindAll("optgroup").Count > 0, TimeSpan.FromSeconds(10));

        // Loading Dock's shifts of the next day: Tom Becker's now, and an open one
        Assert.Equal(["Filled", "Unfilled"], login.FindAll("optgroup").Select(g => g.GetAttribute("label")));
        // The one option under the Unfilled group is chosen, and its value attribute is what the
        // select's Change sends.
        var open = login.Find("optgroup[label=Unfilled] option");
        Assert.EndsWith(" (Unfilled)", open.TextContent);
        login.Find("select").Change(open.GetAttribute("value"));
        await Press(login, "Continue");
        login.WaitForAssertion(() => Assert.True(loggedIn), TimeSpan.FromSeconds(10));

        // After the takeover the pin info names the new guard at Loading Dock, storage holds the
        // takeover id, and the server's schedule 9006 now has employee 13.
        var pinInfo = await ui.Services.GetRequiredService<IGuardInfoService>().GetPinInfoAsync(true);
        Assert.Equal(("Aisha Khan", "Loading Dock"), (pinInfo.EmployeeName, pinInfo.LocationName));
        Assert.Equal(9006, ui.Services.GetRequiredService<IStorageService>().GetTakeoverId());
        Assert.Equal(13, Server.State.Schedule(9006)!.EmployeeId);
    }

    [Fact]
    public async Task NextExpirationDateIsTheEarliestDeprecationOfTheVersionsTheAppUses()
    {
        // The dates are whole days from today, so each expected value is that day at midnight as a
        // DateTime.
        var today = DateOnly.FromDateTime(DateTime.Today);
        var seed = Server.State.Seed;
        seed.MobileApiVersions.Deprecated["5.0"] = today.AddDays(1);
        seed.MobileApiVersions.Deprecated["6.0"] = today.AddDays(30);
        seed.GuardToursApiVersions.Deprecated["4.0"] = today.AddDays(20);
        // The result is the app version's 10 days rather than mobile API 5.0's 1 day, so 5.0 is
        // not among the versions counted. Of the rest (10, 20 and 30 days) the earliest wins.
        seed.AppDeprecatedVersions[Get<IPlatformInfoService>().VersionNumber] = today.AddDays(10);
        var versions = Get<IApiVersionService>();

        Assert.Equal(today.AddDays(10).ToDateTime(TimeOnly.MinValue), await versions.GetNextApiExpirationDate());

        // With the app-version entry gone, the earliest remaining date is guard tours 4.0 at 20
        // days. The mobile API date on its own is 6.0's 30 days.
        seed.AppDeprecatedVersions.Clear();

        Assert.Equal(today.AddDays(20).ToDateTime(TimeOnly.MinValue), await versions.GetNextApiExpirationDate());
        Assert.Equal(today.AddDays(30).ToDateTime(TimeOnly.MinValue), await versions.GetMobileApiExpirationDate());
    }
}
