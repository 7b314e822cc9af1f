/*
 * Backs the QA session modal, where a tester picks a backend environment, toggles skipping of
 * required broadcasts, clears preferences, ends the session and probes API versions. A choice
 * flows from SelectedEnvironment through HandleEnvironmentChange into the shared
 * ApplicationStateService and the QA session service. Application state changes flow back into
 * SelectedEnvironment and IsEnvSelectEnabled. TestApis fills the URL and version properties, and
 * ResetApiInfo clears them when a non-null environment is applied. EndQaSession and ClearCache do
 * their work first and then notify the host component through EventCallbacks.
 */
using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.ViewModels;

public partial class QaSessionModalViewModel : BaseConnectivityViewModel
{
    private readonly ILogger<QaSessionModalViewModel> _logger;
    private readonly QualavoMobileSettings _qualavoMobileSettings;
    private readonly IStorageService _storageService;
    private readonly IApiVersionService _apiVersionService;
    private readonly IQaSessionService _qaSessionService;

    [ObservableProperty]
    private string? _guardTourApiUrl;
    [ObservableProperty]
    private string? _mobileApiUrl;
    [ObservableProperty]
    private VersionInfoResponse? _guardTourVersions;
    [ObservableProperty]
    private VersionInfoResponse? _mobileApiVersions;
    /// <summary>
    /// Filled by TestApis and set back to null by ResetApiInfo.
    /// </summary>
    [ObservableProperty]
    private Dictionary<string, DateOnly>? _mobileAppDeprecatedVersions;

    public EventCallback OnCacheCleared;
    public EventCallback OnQaSessionEnded;

    /// <summary>
    /// Plain field bound by the view; a new value takes effect only after HandleEnvironmentChange
    /// is called.
    /// </summary>
    public string? SelectedEnvironment;

    /// <summary>
    /// The environment can be changed only while no one is logged in. The value is set in
    /// Initialize and kept in step on IsLoggedIn changes.
    /// </summary>
    public bool IsEnvSelectEnabled;

    /// <summary>
    /// Exposed as IEnumerable over a HashSet, which keeps entries unique but does not guarantee
    /// enumeration order.
    /// </summary>
    public readonly IEnumerable<string> EnvironmentOptions = new HashSet<string>()
    {
        "prod",
        "test", 
        "qa1",
        "qa2",
        "qa3",
        "qa4",
        "dev1",
        "dev2",
        "dev3",
        "dev4",
        "local"
    };

    public QaSessionModalViewModel(
        ILogger<QaSessionModalViewModel> logger,
        QualavoMobileSettings qualavoMobileSettings,
        IStorageService storageService,
        IApiVersionService apiVersionService,
        IQaSessionService qaSessionService,
        ApplicationStateService appStateService,
        IConnectivityService connectivityService) 
        : base(appStateService, connectivityService)
    {
        this._logger = logger;
        this._qualavoMobileSettings = qualavoMobileSettings;
        this._storageService = storageService;
        this._apiVersionService = apiVersionService;
        this._qaSessionService = qaSessionService;
    }

    public override void Initialize()
    {
        base.Initialize();
        this.SelectedEnvironment = ServiceUrls.GetEnvironment();
        this.HandleEnvironmentChange();
        this.IsEnvSelectEnabled = !this._appStateService.IsLoggedIn;
    }

    protected override void OnApplicationStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnApplicationStateChanged(sender, e);

        switch (e.PropertyName)
        {
            case nameof(ApplicationStateService.IsLoggedIn):
                this.IsEnvSelectEnabled = !this._appStateService.IsLoggedIn;
                break;
            case nameof(ApplicationStateService.SelectedEnvironment):
                // Only updates the field and does not call HandleEnvironmentChange, so a state
                // change never writes back into the application state from here.
                this.SelectedEnvironment = this._appStateService.SelectedEnvironment;
                break;
        }
    }

    public bool SkipRequiredBroadcasts
    {
        get => this._storageService.IsQaSkippingRequiredBroadcasts();
        set
        {
            // The storage call flips the flag instead of setting it, so this guard keeps the
            // setter idempotent. For example, assigning true while it is already true does nothing
            // and raises no notification.
            if(this.SkipRequiredBroadcasts == value) return;

            this._storageService.ToggleSkipRequiredBroadcasts();
            this.OnPropertyChanged();
        }
    }

    public async Task EndQaSession()
    {
        // Clears the shared selection and then the session service's state, and only after that
        // lets the host react through OnQaSessionEnded.
        this._appStateService.SelectedEnvironment = null;
        this._qaSessionService.ClearQaSession();
        await this.OnQaSessionEnded.InvokeAsync();
    }

    public async Task ClearCache()
    {
        Preferences.Clear();
        await this.OnCacheCleared.InvokeAsync();
    }

    public void HandleEnvironmentChange()
    {
        // Example: null becomes null in state and sets up "prod"; "qa1" sets both to "qa1". An
        // empty string is stored as null but passed to SetupQaSession as "", because only null
        // falls back to "prod".
        this._appStateService.SelectedEnvironment = string.IsNullOrEmpty(this.SelectedEnvironment) ? null : this.SelectedEnvironment;
        this._qaSessionService.SetupQaSession(this.SelectedEnvironment ?? "prod");

        // An empty string is not null, so it still resets the API info; only null keeps the
        // earlier results.
        if (this.SelectedEnvironment != null)
        {
            this.ResetApiInfo();
        }
    }

    private void ResetApiInfo()
    {
        // URLs are emptied rather than nulled, while the version results are nulled.
        this.GuardTourApiUrl = string.Empty;
        this.MobileApiUrl = string.Empty;
        this.GuardTourVersions = null;
        this.MobileApiVersions = null;
        this.MobileAppDeprecatedVersions = null;
    }

    public async Task TestApis()
    {
        // Read from ServiceUrls at call time, so they show whatever the current session setup
        // resolves to.
        this.MobileApiUrl = ServiceUrls.MobileBaseUrl;
        this.GuardTourApiUrl = ServiceUrls.GuardTourBaseUrl;
        
        // All three requests start before any await, so they run at the same time. Each is awaited
        // in its own try block, so one failure is only logged and leaves its property at its
        // earlier value while the other results are still set.
        var mobileApiTask = this._apiVersionService.MobileApiVersions();
        var mobileAppDeprecatedVersionsTask = this._apiVersionService.MobileAppDeprecatedVersions();
        var guardTourApiTask = this._apiVersionService.GuardApiVersions();

        try
        {
            this.MobileApiVersions = await mobileApiTask;
        }
        catch (Exception ex)
        {
            this._logger.LogAdaptive(ex, "Failure to connect");
        }
        
        try
        {
            this.MobileAppDeprecatedVersions = await mobileAppDeprecatedVersionsTask;
        }
        catch (Exception ex)
        {
            this._logger.LogAdaptive(ex, "Failure to connect");
        }
        
        try
        {
            this.GuardTourVersions = await guardTourApiTask;
        }
        catch (Exception ex)
        {
            this._logger.LogAdaptive(ex, "Failure to connect");
        }
    }
}
