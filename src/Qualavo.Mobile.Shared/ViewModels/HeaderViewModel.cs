/*
 * Holds the state behind the app header: the location, pin, provisioning code and flavor it shows,
 * which menu panel is open, and whether background tasks are running. Pin details arrive through
 * HandlePinInfoChanged and are combined with values read from storage. The background task
 * service's events keep the busy flag matched to its IsProcessingTasks. The constructor subscribes
 * to those events, Initialize syncs the flag once, and Dispose unsubscribes.
 */
namespace Qualavo.Mobile.Shared.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Services;
using Microsoft.AspNetCore.Components;

public partial class HeaderViewModel : BaseConnectivityViewModel, IDisposable
{
    private readonly ILogger<HeaderViewModel> _logger;
    private readonly IStorageService _storageService;
    private readonly IBackgroundTaskService _backgroundTaskService;
    private readonly IAuthenticationService _authenticationService;

    [ObservableProperty]
    private bool _hideLogOut;

    [ObservableProperty]
    private bool _showMenu;

    [ObservableProperty]
    private bool _showContacts;

    [ObservableProperty]
    private bool _showTest;

    [ObservableProperty]
    private string _locationName = null!;

    [ObservableProperty]
    private string _pin = null!;

    [ObservableProperty]
    private string _provisioningCode = null!;

    [ObservableProperty]
    private bool _contactsAreEnabled;

    [ObservableProperty]
    private string _currentFlavor = null!;

    [ObservableProperty]
    private bool _isBackgroundTaskInProgress;

    private EventCallback _loggedOut;
    public EventCallback LoggedOut
    {
        get => _loggedOut;
        set
        {
            // An equal callback returns early, so an unchanged assignment raises no
            // PropertyChanged.
            if (_loggedOut.Equals(value))
            {
                return;
            }

            _loggedOut = value;
            OnPropertyChanged(nameof(LoggedOut));
        }
    }

    /// <summary>
    /// This is a plain field, so toggling or closing it raises no PropertyChanged.
    /// </summary>
    public bool BackgroundTasksModalVisible;

    public HeaderViewModel(ILogger<HeaderViewModel> logger, IAuthenticationService authenticationService, IStorageService storageService, IBackgroundTaskService backgroundTaskService, ApplicationStateService appStateService, IConnectivityService connectivityService) : base(appStateService, connectivityService)
    {
        _logger = logger;
        _authenticationService = authenticationService;
        _storageService = storageService;
        _backgroundTaskService = backgroundTaskService;
        
        _backgroundTaskService.TaskCompleted += HandleTaskCompleted;
        _backgroundTaskService.TaskProgressChanged += HandleTaskProgressChanged;
    }

    private void HandleTaskProgressChanged(object? sender, BackgroundTaskProgress e)
    {
        // Both handlers ignore the event args and read the service's own flag, so the indicator
        // follows the service's overall state rather than the single report.
        IsBackgroundTaskInProgress = _backgroundTaskService.IsProcessingTasks;
    }

    private void HandleTaskCompleted(object? sender, BackgroundTaskProgress e)
    {
        IsBackgroundTaskInProgress = _backgroundTaskService.IsProcessingTasks;
    }

    public void HandlePinInfoChanged(object? sender, PinInfo? e)
    {
        try
        {
            // A null PinInfo is ignored, and the values shown before stay in place.
            if (e != null)
            {
                LocationName = e.LocationName;
                Pin = e.Pin;
                ProvisioningCode = _storageService.GetCompanyDomain();
                ContactsAreEnabled = HasEnabledContacts(e);
                var flavor = _storageService.GetFlavor();
                // An empty or whitespace flavor from storage falls back to "protos". For example,
                // "" gives "protos", and any other stored text is used as is.
                CurrentFlavor = string.IsNullOrWhiteSpace(flavor) ? "protos" : flavor;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed. Properties set before a failing storage call keep
            // their new values, and the ones after it keep their old values.
            _logger.LogError(ex, "Error handling pin info change");
        }
    }
    
    public override void Initialize()
    {
        base.Initialize();
        
        // The events only report later changes, so this reads the current flag once for tasks
        // already running when the view starts.
        IsBackgroundTaskInProgress = _backgroundTaskService.IsProcessingTasks;
    }

    public void OnTestDevice()
    {
        // Each menu action turns its own panel on and the other two off, so at most one panel is
        // shown after any of them.
        ShowMenu = false;
        ShowContacts = false;
        ShowTest = true;
    }

    public void OnShowContacts()
    {
        ShowMenu = false;
        ShowTest = false;
        ShowContacts = true;
    }

    public async Task OnLogOut()
    {
        ShowMenu = false;
        ShowContacts = false;
        ShowTest = false;
        // The panels are closed before the callback is awaited, so the menu is already hidden when
        // the logout handler runs.
        await LoggedOut.InvokeAsync();
    }

    private bool HasEnabledContacts(PinInfo pinInfo)
    {
        // For example, CustomerId 4 gives true and CustomerId 2 gives false.
        return pinInfo.CustomerId == 1 || pinInfo.CustomerId == 4; // Где 1 и 4 - CustomerId клиентов, у которых включены контакты
    }

    public void BackgroundTasksButtonTapped()
    {
        BackgroundTasksModalVisible = !BackgroundTasksModalVisible;
    }

    public void CloseBackgroundTasksModal()
    {
        BackgroundTasksModalVisible = false;
    }

    // Reached through IDisposable when the scope ends; the Header disposes through BaseViewModel and keeps the
    // task subscriptions, as the next Header reuses this scoped view model.
    public new void Dispose()
    {
        base.Dispose();
        
        // Unsubscribing stops the service from calling back into this instance after disposal.
        _backgroundTaskService.TaskCompleted -= HandleTaskCompleted;
        _backgroundTaskService.TaskProgressChanged -= HandleTaskProgressChanged;
    }
}
