using AutoMapper;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Plugin.LocalNotification;
using Qualavo.GuardTours.Client;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Client.Helpers;
using Qualavo.Mobile.Services;
using Qualavo.Mobile.Shared.Helpers;
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Services.Training;
using Qualavo.Mobile.Shared.ViewModels;
using Qualavo.Mobile.Utils;
using Serilog;
using Serilog.Extensions.Logging;
using GoogleMaps.LocationServices;
using Websocket.Client;

namespace Qualavo.Mobile;

public static class MauiProgram
{
#if ANDROID
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddMauiBlazorWebView();
        builder.Services.RegisterServices();
        return builder.Build();
    }
#endif

    /// <summary>
    /// Registers the app's services, view models and settings: what the components and view models inject.
    /// </summary>
    public static IServiceCollection RegisterServices(this IServiceCollection services)
    {
        services.AddSingleton<IMapper>(_ => new AutoMapperConfig().Configure().CreateMapper());
        services.AddSingleton<Serilog.ILogger>(sp => new LoggerConfiguration()
            .MinimumLevel.Debug()
            .Enrich.With(new LogEnricher(sp.GetRequiredService<IStorageService>(), sp.GetRequiredService<IAppInfoProvider>(), sp.GetRequiredService<IMapper>()))
            .WriteTo.Console()
            .CreateLogger());
        services.AddLogging(logging => logging.Services.AddSingleton<ILoggerProvider>(sp => new SerilogLoggerProvider(sp.GetRequiredService<Serilog.ILogger>())));
        services.AddAuthorizationCore();
        services.AddScoped<AuthenticationStateProvider, CustomAuthenticationStateProvider>();
        services.AddSingleton<GoogleLocationService>();

        services.AddSingleton<QualavoMobileSettings>();
        services.AddSingleton<GuardToursApiClientSettings>();
        services.AddSingleton<IGuardToursApiClientSettings>(sp => sp.GetRequiredService<GuardToursApiClientSettings>());
        services.AddSingleton<Func<Uri, IWebsocketClient>>(_ => uri => new WebsocketClient(uri));
        services.AddSingleton<Func<IQualavoHttpClient>>(_ => () => new QualavoHttpClient());

        services.AddSingleton<IQualavoDependencyService, QualavoDependencyService>();
        services.AddSingleton<IStorageService, StorageService>();
        services.AddSingleton<IConnectivityService, ConnectivityService>();
        services.AddSingleton<IDialogService, DialogService>();
        services.AddSingleton<IPermissionsService, PermissionsService>();
        services.AddSingleton<IPlatformInfoService, PlatformInfoService>();
        services.AddSingleton<IAppInfoProvider, AppInfoProvider>();
        services.AddSingleton<ILocationInfoProvider, LocationInfoProvider>();
        services.AddSingleton<IGeolocationService, GeolocationService>();
        services.AddSingleton<ImageUtils>();
        services.AddSingleton<ICameraService, CameraService>();
        services.AddSingleton<IStatusBarService, StatusBarService>();
        services.AddSingleton<IQualavoMobileSettingsProvider, QualavoMobileSettingsProvider>();
        services.AddSingleton<IClientSettingsService, ClientSettingsService>();
        services.AddSingleton<IAuthenticationService, AuthenticationService>();
        services.AddSingleton<IApiVersionService, ApiVersionService>();
        services.AddSingleton<IBackgroundTaskService, BackgroundTaskService>();
        services.AddSingleton<ITokenProvider, TokenProvider>();
        services.AddSingleton<ITourClient, TourClient>();
        services.AddSingleton<IS3FileUploader, S3FileUploader>();
        services.AddSingleton<IGuardInfoService, GuardInfoService>();
        services.AddSingleton<IGuardTrainingVideoService, GuardTrainingVideoService>();
        services.AddSingleton<IBroadcastsService, BroadcastsService>();
        services.AddSingleton<ITourCacheService, TourCacheService>();
        services.AddSingleton<ITourDataHelper, TourDataHelper>();
        services.AddSingleton<IFileUploadService, FileUploadService>();
        services.AddSingleton<IToursService, ToursService>();
        services.AddSingleton<IDataSyncService, DataSyncService>();
        services.AddSingleton<IClockInStatusHelper, ClockInStatusHelper>();
        services.AddSingleton<IDynamicQuestionService, DynamicQuestionService>();
        services.AddSingleton<IQaSessionService, QaSessionService>();
        services.AddSingleton<IPunchStatusMonitor, PunchStatusMonitor>();
        services.AddSingleton<IScheduleStatusMonitor, ScheduleStatusMonitor>();
        services.AddScoped<IQualavoNotificationService, QualavoNotificationService>();
        // the tour reminders' action (id 100) on which QualavoNotificationService opens the tours page
        LocalNotificationCenter.Current.RegisterCategoryList([new NotificationCategory(NotificationCategoryType.Reminder) { ActionList = [new NotificationAction(100) { Title = "Open Tours" }] }]);
        services.AddSingleton<ApplicationStateService>();

        services.AddScoped<HeaderViewModel>();
        services.AddScoped<BackgroundTasksModalViewModel>();
        services.AddScoped<QaSessionBadgeViewModel>();
        services.AddScoped<QaSessionModalViewModel>();
        services.AddScoped<QuestionModalViewModel>();
        services.AddScoped<ExecuteTourPageViewModel>();
        services.AddScoped<IncidentReportViewModel>();
        services.AddScoped<ToursPageViewModel>();
        return services;
    }
}
