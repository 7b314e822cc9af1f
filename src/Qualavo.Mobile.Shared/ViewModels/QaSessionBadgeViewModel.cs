/*
 * Backs a QA session badge that holds three observable flags: full opacity, flush layout and the
 * current environment name. Initialize subscribes to navigation changes and reads any existing QA
 * environment from the session service. Later changes to the application state's selected
 * environment are sent to OnQaSessionEnvironmentSelected, which records the name and passes it to
 * SetupQaSession. Full opacity is set by an existing session or by a long press of more than 1.5
 * seconds, and only then does BadgeClicked open the modal. Dispose removes the navigation handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;

namespace Qualavo.Mobile.Shared.ViewModels;

public partial class QaSessionBadgeViewModel : BaseConnectivityViewModel
{
    private readonly ILogger<QaSessionBadgeViewModel> _logger;
    private readonly IQaSessionService _qaSessionService;
    private readonly IStorageService _storageService;
    private readonly IClientSettingsService _clientSettingsService;
    private readonly NavigationManager _navigationManager;

    /// <summary>
    /// Written by HandleLongPressStart and read by HandleLongPressEnd. If End runs before any
    /// Start, this still holds default(DateTime), so the elapsed time far exceeds the threshold.
    /// </summary>
    private DateTime _pressStarted;

    /// <summary>
    /// Acts as the unlock flag for BadgeClicked. GetQaEnv and HandleLongPressEnd set it to true,
    /// and nothing in this class sets it back to false.
    /// </summary>
    [ObservableProperty]
    private bool _isSessionBadgeFullOpacity;

    [ObservableProperty]
    private bool _isFlush;

    [ObservableProperty]
    private string? _envName;

    /// <summary>
    /// Plain field, not observable, so the view must read it again after BadgeClicked,
    /// CloseSessionModal or an environment change.
    /// </summary>
    public bool SessionModalVisible;
    
    public EventCallback OnCacheCleared;
    public EventCallback OnQaSessionEnded;

    public QaSessionBadgeViewModel(
        ILogger<QaSessionBadgeViewModel> logger,
        IQaSessionService qaSessionService,
        IStorageService storageService,
        IClientSettingsService clientSettingsService,
        NavigationManager navigationManager,
        ApplicationStateService appStateService,
        IConnectivityService connectivityService) 
        : base(appStateService, connectivityService)
    {
        this._logger = logger;
        this._qaSessionService = qaSessionService;
        this._storageService = storageService;
        this._clientSettingsService = clientSettingsService;
        this._navigationManager = navigationManager;
    }

    public override void Initialize()
    {
        // This handler must be removed in Dispose, or the NavigationManager keeps this instance
        // reachable.
        this._navigationManager.LocationChanged += this.LocationChanged;
        this.GetQaEnv();
        base.Initialize();
    }

    protected override void OnApplicationStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnApplicationStateChanged(sender, e);

        // Only SelectedEnvironment changes are forwarded; any other property change is left to the
        // base handler.
        if (e.PropertyName == nameof(ApplicationStateService.SelectedEnvironment))
        {
            this.OnQaSessionEnvironmentSelected(this._appStateService.SelectedEnvironment);
        }
    }

    private void GetQaEnv()
    {
        string? qaEnv = this._qaSessionService.GetCurrentQaSessionEnvironment();
        // A null or empty environment leaves opacity unchanged and skips SetupQaSession, but
        // EnvName is still overwritten with that value.
        if (!string.IsNullOrEmpty(qaEnv))
        {
            this.IsSessionBadgeFullOpacity = true;
            this.OnQaSessionEnvironmentSelected(qaEnv);
        }

        this.EnvName = qaEnv;
    }

    private void LocationChanged(object? sender, LocationChangedEventArgs e)
    {
        // Case-sensitive substring test on the full URI: a location containing "executeTour" sets
        // this to true, and any other route sets it back to false.
        this.IsFlush = e.Location.Contains("executeTour");
    }

    public void BadgeClicked()
    {
        if (this.IsSessionBadgeFullOpacity)
        {
            this.SessionModalVisible = true;
        }
    }

    public void HandleLongPressStart()
    {
        this._pressStarted = DateTime.Now;
    }

    public void HandleLongPressEnd()
    {
        var currentPressTime = DateTime.Now;
        // Example: a press starting at 10:00:00.0 and released at 10:00:01.6 gives 1.6 > 1.5 and
        // unlocks the badge; exactly 1.5 seconds does not.
        if ((currentPressTime - this._pressStarted).TotalSeconds > 1.5) // long press threshold
        {
            this.IsSessionBadgeFullOpacity = true;
        }
    }

    public void OnQaSessionEnvironmentSelected(string? envName)
    {
        // An empty name hides the modal, but the method still stores it and passes it on to
        // SetupQaSession.
        if (string.IsNullOrEmpty(envName))
        {
            this.SessionModalVisible = false;
        }

        this.EnvName = envName;
        this._qaSessionService.SetupQaSession(envName!);
    }

    public void CloseSessionModal()
    {
        this.SessionModalVisible = false;
    }

    /// <summary>
    /// Declared with 'new', so it hides the base Dispose and runs only when called through this
    /// type; base disposal happens before the handler is removed.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        this._navigationManager.LocationChanged -= this.LocationChanged;
    }
}
