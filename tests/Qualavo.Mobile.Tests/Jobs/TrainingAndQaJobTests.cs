/*
 * Runs two guard flows through the app's services as the harness wires them, checking the outcome
 * in the harness Server's recorded state and in the settings objects. The training test logs in,
 * starts a video session for the first required video and reports progress, then reads back what
 * Server stored under that session id. The QA test renders MainLayout with a QA session already
 * active, switches environments through the modal's view model, and checks that both base URLs
 * follow each switch. It then switches back to Server's URLs, provisions and logs in, and ends the
 * session to prove that logout and the QA flags are cleared together.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Services.Training;
using Qualavo.Mobile.Shared.ViewModels;
using Qualavo.Mobile.Tests.Helpers;

namespace Qualavo.Mobile.Tests.Jobs;

/// <summary>
/// Training videos (J15) and the QA session (J18) through the app's classes as MauiProgram joins them, against the
/// server stand-in.
/// </summary>
public class TrainingAndQaJobTests : AppHarness
{
    [Fact]
    public async Task TrainingVideoSessionStartAndProgressReachTheServer()
    {
        // LogIn runs first so that the pin info, broadcasts and training calls below act for a
        // signed-in guard.
        await LogIn();
        var pin = await Get<IGuardInfoService>().GetPinInfoAsync();
        // First throws InvalidOperationException if the broadcast list holds no required video,
        // which fails the test before any session is made.
        var video = Get<IBroadcastsService>().GetVideoBroadcasts(true).First(v => v.Required);
        var training = Get<IGuardTrainingVideoService>();

        // The session id is nullable; calling Value on it throws if creation returned null, so a
        // missing session fails the test.
        var session = await training.CreateTrainingVideoSessionAsync(pin.WorkOrderPin, video.Title);
        await training.UpdateVideoProgressAsync(session!.Value, 40);

        // Server keys stored training videos by the session id; the expected pin and title come
        // from the harness data, and 40 is the progress sent just above.
        var watched = Server.State.TrainingVideos[session.Value];
        Assert.Equal(("5001", "Safety briefing", 40), (watched.Request.Pin, watched.Request.VideoTitle, watched.PercentageComplete));
    }

    [Fact]
    public async Task QaEnvironmentSwitchPointsTheSettingsThereAndEndingTheSessionLogsOut()
    {
        // MainLayout with its QA badge and modal, as the app shows them after the triple tap on the logo
        await using var context = Ui();
        // Service<T> resolves from the same container the renderer uses, so the view model and
        // settings here are the instances MainLayout sees.
        var services = (IServiceProvider)context.Services;
        T Service<T>() where T : notnull => services.GetRequiredService<T>();
        // The QA session and the skip flag are set before rendering, so MainLayout renders in QA
        // mode; the final asserts check that ending the session resets both.
        Service<IStorageService>().StartQaSession();
        Service<IStorageService>().ToggleSkipRequiredBroadcasts();
        context.Render<MainLayout>();
        var qa = Service<QaSessionModalViewModel>();
        var settings = Service<QualavoMobileSettings>();

        qa.SelectedEnvironment = "qa1";
        // The settings instance was fetched before this call and still shows the new URLs, so the
        // switch changes the shared settings objects in place rather than replacing them.
        qa.HandleEnvironmentChange();

        Assert.Equal(("https://qa1.test-api2.service.example/mobile", "https://qa1.test-api2.service.example/guard-tours"),
            (settings.MobileBaseUrl, Service<GuardToursApiClientSettings>().BaseUrl));
        Assert.Equal("qa1", Service<IStorageService>().GetQaEnv());

        qa.SelectedEnvironment = "local";
        // Switching back points both URLs at Server again, which the provisioning and login below
        // need in order to reach it.
        qa.HandleEnvironmentChange();

        Assert.Equal((Server.MobileBaseUrl, Server.GuardToursBaseUrl), (settings.MobileBaseUrl, Service<GuardToursApiClientSettings>().BaseUrl));
        var provisioning = await Service<IClientSettingsService>().SetupMobileClient("ABC-D");
        var auth = Service<IAuthenticationService>();
        Assert.Equal(LoginResultEnum.Success, (await auth.Login(provisioning.CustomerKey, "1234", Longitude, Latitude, "ABC-D", null, null, "")).Status);

        // EndQaSession runs on the renderer's dispatcher, the context rendered components expect
        // for state changes.
        await context.Renderer.Dispatcher.InvokeAsync(qa.EndQaSession);

        Assert.False(auth.IsAuthenticated());
        Assert.False(Service<IStorageService>().IsQaSessionActive());
        Assert.Equal((null, false), (Service<IStorageService>().GetQaEnv(), Service<IStorageService>().IsQaSkippingRequiredBroadcasts()));
    }
}
