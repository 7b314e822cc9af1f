using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Qualavo.Events.Punch;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using QualavoServer;

namespace Qualavo.Mobile.Tests.Helpers;

/// <summary>
/// The app's services as MauiProgram joins them, in the local-development environment pointed at the server stand-in
/// started in-process, with the app's data in a folder of its own. Job tests derive from it; they share the
/// collection "Jobs" because the environment and ServiceUrls are process-wide.
/// </summary>
[Collection("Jobs")]
public abstract class AppHarness : IAsyncLifetime
{
    public const double Latitude = 40.7128, Longitude = -74.0060;
    /// <summary>
    /// Each harness instance gets its own temporary folder, and DisposeAsync deletes it with
    /// everything inside.
    /// </summary>
    private readonly string _appData = Directory.CreateTempSubdirectory("qualavo-app").FullName;
    protected QualavoServerHost Server { get; private set; } = null!;
    protected ServiceProvider App { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Server = await QualavoServerHost.StartAsync(0, 0);
        // The variables and the environment are set before the provider is built, so services
        // created from it see this test's server and folder.
        Environment.SetEnvironmentVariable("QUALAVO_APP_DATA", _appData);
        Environment.SetEnvironmentVariable("QUALAVO_LOCAL_MOBILE_URL", Server.MobileBaseUrl);
        Environment.SetEnvironmentVariable("QUALAVO_LOCAL_GUARDTOURS_URL", Server.GuardToursBaseUrl);
        ServiceUrls.SetEnvironment(ServiceUrls.DevEnvironment);
        App = new ServiceCollection().RegisterServices().BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await App.DisposeAsync();
        await Server.DisposeAsync();
        // ServiceUrls is process-wide, so it is reset for the next test class in the collection.
        ServiceUrls.ResetEnvironment();
        Directory.Delete(_appData, true);
    }

    /// <summary>
    /// GetRequiredService throws for a service with no registration rather than returning null.
    /// </summary>
    protected T Get<T>() where T : notnull => App.GetRequiredService<T>();

    protected async Task<ProvisioningInfoResponse> Provision(string code = "ABC-D") => await Get<IClientSettingsService>().SetupMobileClient(code);

    /// <summary>Provisions the device and logs in with the PIN at the given place, as the login screen does.</summary>
    protected async Task<LoginResult> LogIn(string pin = "1234", string code = "ABC-D", double latitude = Latitude, double longitude = Longitude, int? employeeScheduleId = null)
    {
        var provisioning = await Provision(code);
        // Login takes the longitude before the latitude.
        return await Get<IAuthenticationService>().Login(provisioning.CustomerKey, pin, longitude, latitude, code, employeeScheduleId, null, "");
    }

    /// <summary>A renderer of the app's components with MauiProgram's registrations, as the host gives them.</summary>
    protected static BunitContext Ui()
    {
        var ui = new BunitContext();
        // In Loose mode, JS calls the test has not set up return defaults instead of failing the
        // render.
        ui.JSInterop.Mode = JSRuntimeMode.Loose;
        ui.Services.RemoveAll<HttpClient>(); // the host has none, so the guard tours client makes its own (bUnit's refuses every call)
        ui.Services.RegisterServices();
        return ui;
    }

    /// <summary>
    /// Single throws unless exactly one button has this trimmed text.
    /// </summary>
    protected static Task Press<T>(IRenderedComponent<T> page, string button) where T : IComponent =>
        page.FindAll("button").Single(b => b.TextContent.Trim() == button).ClickAsync(new());

    /// <summary>Signs out, which closes the status monitors' websockets, and waits until the session's is closed.</summary>
    protected async Task SignOut(IAuthenticationService auth, Guid? sessionUuid)
    {
        auth.LogOut();
        // This keeps publishing the session's punch event while PublishEventAsync returns true, at
        // most 100 times 100 ms (about 10 s). Without a session it does not wait here.
        for (var i = 0; i < 100 && sessionUuid != null && await Server.Events.PublishEventAsync("test", new MobileSessionPunchEvent { SessionUuid = sessionUuid.Value }); i++)
            await Task.Delay(100);
        await Task.Delay(200);
    }
}
