/*
 * Runs the dashboard screen for a logged-in user: it fetches the current pin info, maps it onto
 * the bindable properties below, turns its schedule status into a post status, and lets the user
 * clock in, clock out or check in with the device location. Events from the schedule and punch
 * monitors and from the connectivity service start a fresh reload or a full re-initialisation. A
 * two-minute timer polls the pin info again while the schedule status is stale. IsBusy keeps
 * InitializeDashboard and ClockInOut from overlapping. InitializeMonitors must run before the
 * first load, and Dispose removes the same subscriptions.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Events;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Helpers;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using System.Diagnostics;
using System.Timers;
using static Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse;
using Timer = System.Timers.Timer;

namespace Qualavo.Mobile.Pages
{
    [Route("/dashboard")]
    public partial class DashboardPage : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Backing fields for the bindable properties. Each setter below writes its field only when
        /// the value differs, and then raises OnPropertyChanged.
        /// </summary>
        private MainLayout? _layout;
        private string? _locationAddress;
        private string? _addressLine1;
        private string? _addressLine2;
        private string? _pin;
        private DateTime? _startDateLocal;
        private DateTime? _endDateLocal;
        private DateTime? _startDateUtc;
        private DateTime? _endDateUtc;
        private DateTime? _lastPunchDateTimeLocal;
        private bool _isClockedIn;
        private GpsInfo? _shiftGpsLocationInfo;
        private LocationInfo? _currentLocation;
        private string? _attemptedAction;
        private string? _locationName;
        private bool _isEmployee;
        /// <summary>
        /// Holds the clock list reference as it was last assigned, by mapping or by code.
        /// </summary>
        private List<ClockClass>? _allClocks;
        private ClockClass? _clockLast;
        private PostStatusEnum _postStatus;
        private ClockingStatusEnum _clockingStatus;
        private ClockingTypeEnum _clockingType;
        /// <summary>
        /// Nullable so that "no override" can be told apart from any real clocking type.
        /// </summary>
        private ClockingTypeEnum? _clockTypeOverride;
        private DateTime? _nextCheckInTimeUtc;
        private List<string>? _postOrders;
        private string? _siteInstructions;
        private string? _inboundPhoneNumber;
        private bool _isScheduleAmbiguous;
        private bool _incidentOnly;
        private bool _showDirections;
        private bool _showBroadcasts;
        private bool _showBroadcastsComplete;
        /// <summary>
        /// Created in InitializeMonitors and left disabled. ProcessScheduleStatus starts it while
        /// the schedule status is stale and stops it once the status can be trusted.
        /// </summary>
        private Timer? _reloadPinInfoTimer;
        /// <summary>
        /// Set by ClockInOut and HandlePunchFailure. OnScheduleStatusForceReload reads it to choose
        /// between a full pin-info reload and the success path.
        /// </summary>
        private bool _lastPunchFailed;

        /// <summary>
        /// Marked null! because Blazor assigns these through the [Inject] properties before
        /// OnInitializedAsync runs, so the lifecycle methods can use them without null checks.
        /// </summary>
        private IStatusBarService _statusBarService = null!;
        private IScheduleStatusMonitor _scheduleStatusMonitor = null!;
        private IToursService _toursService = null!;
        private IPunchStatusMonitor _punchStatusMonitor = null!;
        private IGeolocationService _geolocationService = null!;
        private IDataSyncService _dataSyncService = null!;
        private IQualavoNotificationService _qualavoNotificationService = null!;
        private IConnectivityService _connectivityService = null!;
        private IDialogService _dialogService = null!;
        private IStorageService _storageService = null!;
        private IMapper _mapper = null!;
        private IBroadcastsService _broadcastsService = null!;
        private IGuardInfoService _guardInfoService = null!;
        private PersistentComponentState _applicationState = null!;
        private ILogger<DashboardPage> _logger = null!;
        private IAuthenticationService _authenticationService = null!;

        /// <summary>
        /// Supplied by the enclosing layout as a cascading value. Callers still check it for null
        /// before logging out or showing tours.
        /// </summary>
        [CascadingParameter]
        public MainLayout? Layout
        {
            get => _layout;
            set
            {
                // Layout is compared with Equals, so a change notification fires only when a
                // different layout instance is supplied.
                if (Equals(_layout, value)) return;
                _layout = value;
                OnPropertyChanged();
            }
        }

        #region Binding Properties

        public string? LocationAddress
        {
            get => _locationAddress;
            set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a change
                // and raises a notification.
                if (string.Equals(_locationAddress, value, StringComparison.Ordinal)) return;
                _locationAddress = value;
                OnPropertyChanged();
            }
        }

        public string? AddressLine1
        {
            get => _addressLine1;
            set
            {
                if (string.Equals(_addressLine1, value, StringComparison.Ordinal)) return;
                _addressLine1 = value;
                OnPropertyChanged();
            }
        }

        public string? AddressLine2
        {
            get => _addressLine2;
            set
            {
                if (string.Equals(_addressLine2, value, StringComparison.Ordinal)) return;
                _addressLine2 = value;
                OnPropertyChanged();
            }
        }

        public string? Pin
        {
            get => _pin;
            set
            {
                if (string.Equals(_pin, value, StringComparison.Ordinal)) return;
                _pin = value;
                OnPropertyChanged();
            }
        }

        public DateTime? StartDateLocal
        {
            get => _startDateLocal;
            set
            {
                // Nullable DateTime Equals treats two nulls as equal and otherwise compares the
                // values, so reassigning the same time raises nothing.
                if (_startDateLocal.Equals(value)) return;
                _startDateLocal = value;
                OnPropertyChanged();
            }
        }

        public DateTime? EndDateLocal
        {
            get => _endDateLocal;
            set
            {
                if (_endDateLocal.Equals(value)) return;
                _endDateLocal = value;
                OnPropertyChanged();
            }
        }

        public DateTime? StartDateUtc
        {
            get => _startDateUtc;
            set
            {
                if (_startDateUtc.Equals(value)) return;
                _startDateUtc = value;
                OnPropertyChanged();
            }
        }

        public DateTime? EndDateUtc
        {
            get => _endDateUtc;
            set
            {
                if (_endDateUtc.Equals(value)) return;
                _endDateUtc = value;
                OnPropertyChanged();
            }
        }

        public DateTime? LastPunchDateTimeLocal
        {
            get => _lastPunchDateTimeLocal;
            set
            {
                if (_lastPunchDateTimeLocal.Equals(value)) return;
                _lastPunchDateTimeLocal = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Flipped by HandleClockResponse after a successful punch, and overwritten by the mapping
        /// on each pin-info reload.
        /// </summary>
        public bool IsClockedIn
        {
            get => _isClockedIn;
            set
            {
                if (_isClockedIn == value) return;
                _isClockedIn = value;
                OnPropertyChanged();
            }
        }
        
        public GpsInfo? ShiftGpsLocationInfo
        {
            get => _shiftGpsLocationInfo;
            set
            {
                if (Equals(_shiftGpsLocationInfo, value)) return;
                _shiftGpsLocationInfo = value;
                OnPropertyChanged();
            }
        }

        public LocationInfo? CurrentLocation
        {
            get => _currentLocation;
            set
            {
                if (Equals(_currentLocation, value)) return;
                _currentLocation = value;
                OnPropertyChanged();
            }
        }

        public string? AttemptedAction
        {
            get => _attemptedAction;
            set
            {
                if (string.Equals(_attemptedAction, value, StringComparison.Ordinal)) return;
                _attemptedAction = value;
                OnPropertyChanged();
            }
        }

        public string? LocationName
        {
            get => _locationName;
            set
            {
                if (string.Equals(_locationName, value, StringComparison.Ordinal)) return;
                _locationName = value;
                OnPropertyChanged();
            }
        }

        public bool IsEmployee
        {
            get => _isEmployee;
            set
            {
                if (_isEmployee == value) return;
                _isEmployee = value;
                OnPropertyChanged();
            }
        }

        public List<ClockClass>? AllClocks
        {
            get => _allClocks;
            set
            {
                // Lists are compared by reference, so assigning a new list with the same items
                // still raises a change.
                if (Equals(_allClocks, value)) return;
                _allClocks = value;
                OnPropertyChanged();
            }
        }

        public ClockClass? ClockLast
        {
            get => _clockLast;
            set
            {
                if (Equals(_clockLast, value)) return;
                _clockLast = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from the schedule status in SetStatus, or forced to Pending while that status is
        /// stale.
        /// </summary>
        public PostStatusEnum PostStatus
        {
            get => _postStatus;
            set
            {
                if (_postStatus == value) return;
                _postStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shown to the user while a punch runs. ClockInOut sets it to Clocking, and
        /// HandleClockResponse or a failure path returns it to Init.
        /// </summary>
        public ClockingStatusEnum ClockingStatus
        {
            get => _clockingStatus;
            set
            {
                if (_clockingStatus == value) return;
                _clockingStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the next action the button offers. HandleClockResponse rotates it after each
        /// successful punch.
        /// </summary>
        public ClockingTypeEnum ClockingType
        {
            get => _clockingType;
            set
            {
                if (_clockingType == value) return;
                _clockingType = value;
                OnPropertyChanged();
            }
        }

        public ClockingTypeEnum? ClockTypeOverride
        {
            get => _clockTypeOverride;
            set
            {
                if (Equals(_clockTypeOverride, value)) return;
                _clockTypeOverride = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When this is set, a ClockIn punch is followed by CheckIn rather than ClockOut (see
        /// HandleClockResponse).
        /// </summary>
        public DateTime? NextCheckInTimeUtc
        {
            get => _nextCheckInTimeUtc;
            set
            {
                if (_nextCheckInTimeUtc.Equals(value)) return;
                _nextCheckInTimeUtc = value;
                OnPropertyChanged();
            }
        }

        public List<string>? PostOrders
        {
            get => _postOrders;
            set
            {
                if (Equals(_postOrders, value)) return;
                _postOrders = value;
                OnPropertyChanged();
            }
        }

        public string? SiteInstructions
        {
            get => _siteInstructions;
            set
            {
                if (string.Equals(_siteInstructions, value, StringComparison.Ordinal)) return;
                _siteInstructions = value;
                OnPropertyChanged();
            }
        }

        public string? InboundPhoneNumber
        {
            get => _inboundPhoneNumber;
            set
            {
                if (string.Equals(_inboundPhoneNumber, value, StringComparison.Ordinal)) return;
                _inboundPhoneNumber = value;
                OnPropertyChanged();
            }
        }

        public bool IsScheduleAmbiguous
        {
            get => _isScheduleAmbiguous;
            set
            {
                if (_isScheduleAmbiguous == value) return;
                _isScheduleAmbiguous = value;
                OnPropertyChanged();
            }
        }

        public bool IncidentOnly
        {
            get => _incidentOnly;
            set
            {
                if (_incidentOnly == value) return;
                _incidentOnly = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These three are private, but their setters still raise OnPropertyChanged like the public
        /// bindings.
        /// </summary>
        private bool ShowDirections
        {
            get => _showDirections;
            set
            {
                if (_showDirections == value) return;
                _showDirections = value;
                OnPropertyChanged();
            }
        }

        private bool ShowBroadcasts
        {
            get => _showBroadcasts;
            set
            {
                if (_showBroadcasts == value) return;
                _showBroadcasts = value;
                OnPropertyChanged();
            }
        }

        private bool ShowBroadcastsComplete
        {
            get => _showBroadcastsComplete;
            set
            {
                if (_showBroadcastsComplete == value) return;
                _showBroadcastsComplete = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Swapping in a different timer raises a change. It does not stop the old timer or detach
        /// its Elapsed handler.
        /// </summary>
        private Timer? ReloadPinInfoTimer
        {
            get => _reloadPinInfoTimer;
            set
            {
                if (Equals(_reloadPinInfoTimer, value)) return;
                _reloadPinInfoTimer = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the reload is marshalled
        /// to the main thread. The returned task is not observed.
        /// </summary>
        private void ReloadPinInfoTimerTick(object? sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() => ReloadPinInfo());
        }

        /// <summary>
        /// Decides whether the schedule status in the pin info can be used now or whether polling
        /// should continue. It does nothing when pinInfo or its status is null.
        /// </summary>
        private async Task ProcessScheduleStatus(PinInfo? pinInfo)
        {
            if (pinInfo == null || pinInfo.ScheduleStatus == null)
                return;

            // Shortly after a punch the server status may not yet reflect it. For example, with a
            // last punch at 10:00 UTC and now 10:03, the grace period has passed, so the status is
            // applied directly. At 10:01 the code falls through to the staleness check instead.
            if (pinInfo.LastPunchDateTimeUtc != null &&
                DateTime.UtcNow > pinInfo.LastPunchDateTimeUtc.Value.AddMinutes(2))
            {
                // Stopping the timer here ends any polling begun by an earlier stale result.
                ReloadPinInfoTimer?.Stop();
                SetStatus(pinInfo.ScheduleStatus.Value);
                await InvokeAsync(StateHasChanged);
                return;
            }

            if (!ScheduleStatusHelper.IsScheduleStatusStale(pinInfo))
            {
                ReloadPinInfoTimer?.Stop();
                SetStatus(pinInfo.ScheduleStatus.Value);
                await InvokeAsync(StateHasChanged);
                return;
            }

            // The timer is started only when it exists and is idle. A null timer makes the
            // comparison false, so no start is attempted.
            if (ReloadPinInfoTimer?.Enabled == false)
                ReloadPinInfoTimer.Start();

            // While the status is stale the post shows Pending until a later tick or event brings
            // a usable status.
            PostStatus = PostStatusEnum.Pending;
        }


        private void SetStatus(ScheduleClass.ScheduleStatusType statusType)
        {
            // ToPostStatus returns null for status types with no post-status mapping. In that case
            // the current PostStatus is kept.
            var postStatus = statusType.ToPostStatus();

            if (postStatus is not null)
                PostStatus = postStatus.Value;
        }

        private void InitializeMonitors()
        {
            // Each handler attached here must be detached in Dispose, or the services keep calling
            // into a disposed page.
            ConnectivityService.ConnectivityRecovered += ReInitializeDashboard;

            ScheduleStatusMonitor.ClockingStatusChanged += ClockingStatusChangedEvent;
            ScheduleStatusMonitor.ScheduleStatusChanged += ScheduleStatusChangedEvent;
            ScheduleStatusMonitor.ForceReload += OnScheduleStatusForceReload;

            PunchStatusMonitor.WorkOrderChanged += OnWorkOrderChanged;
            PunchStatusMonitor.PunchFailed += OnPunchFailed;

            // Fires every two minutes and repeats because of AutoReset. It stays off until
            // ProcessScheduleStatus enables it.
            ReloadPinInfoTimer = new Timer(TimeSpan.FromMinutes(2).TotalMilliseconds);
            ReloadPinInfoTimer.AutoReset = true;
            ReloadPinInfoTimer.Elapsed += ReloadPinInfoTimerTick;
            ReloadPinInfoTimer.Enabled = false;
        }

        /// <summary>
        /// async void because it is an event handler, so its exceptions are not observed by the
        /// caller.
        /// </summary>
        private async void OnWorkOrderChanged(bool wasPunchSuccessful)
        {
            // After a successful punch, users who are not employees get their login refreshed with
            // the current coordinates. If no location is available, the refresh is skipped.
            if (wasPunchSuccessful && !StorageService.GetIsEmployee())
            {
                var location = await GeolocationService.GetLocationAsync();
                if (location != null)
                    await AuthenticationService.RefreshLogin(location.Latitude, location.Longitude);
            }

            // A successful punch goes through the success path. Otherwise the whole dashboard is
            // rebuilt from the server.
            await InvokeAsync(wasPunchSuccessful ? HandleClockResponse : InitializeDashboard);
        }

        private async void OnPunchFailed(PunchFailure failure)
        {
            await InvokeAsync(() => HandlePunchFailure(failure));
        }

        /// <summary>
        /// Resets both the local and the monitor clocking status so the punch button is usable
        /// again.
        /// </summary>
        private async Task HandlePunchFailure(PunchFailure failure)
        {
            _lastPunchFailed = true;
            ClockingStatus = ClockingStatusEnum.Init;
            ScheduleStatusMonitor.ClockingStatus = ClockingStatusEnum.Init;

            // A failure that carries GPS info shows directions to the shift location in place of
            // an error dialog.
            if (failure.GpsInfo != null)
            {
                ShiftGpsLocationInfo = failure.GpsInfo;
                ShowDirections = true;
            }
            else
            {
                await DialogService.AlertAsync(failure.Title, failure.FailureReason ?? "Unknown Error");

                // When reauthentication is forced, the user is logged out and the pin-info reload
                // is skipped, because the session is no longer usable.
                if (failure.ForceReauthentication)
                {
                    Layout?.OnLoggedOut();
                    return;
                }
            }

            await ReloadPinInfo();
        }

        /// <summary>
        /// Raised by the connectivity service after it reconnects. InvokeAsync runs the rebuild on
        /// the component's dispatcher.
        /// </summary>
        private async void ReInitializeDashboard()
        {
            await InvokeAsync(InitializeDashboard);
        }

        private async void ClockingStatusChangedEvent(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to the ClockingStatus property is handled. Other property
            // notifications from the monitor are ignored.
            if (e.PropertyName == "ClockingStatus")
                await InvokeAsync(() => HandleClockResponse());
        }
        
        private async void ScheduleStatusChangedEvent(object? sender, EventArgs e)
        {
            // The reload is posted to the main thread and not awaited, so StateHasChanged below
            // can render before the new pin info arrives.
            if (ScheduleStatusMonitor.ScheduleStatus != null)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ReloadPinInfo();
                });

                await InvokeAsync(() => StateHasChanged());
            }
        }

        private async void OnScheduleStatusForceReload(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // If the last punch did not fail, a forced reload is treated as a completed punch.
            // After a failure, the pin info is fetched again instead.
            if (!_lastPunchFailed)
            {
                await InvokeAsync(() => HandleClockResponse());
                return;
            }
            
            await InvokeAsync(() => ReloadPinInfo());
        }

        /// <summary>
        /// Runs after a punch is confirmed. The guard skips it while ClockingStatus is already
        /// Success.
        /// </summary>
        private async Task HandleClockResponse()
        {
            if (ClockingStatus != ClockingStatusEnum.Success)
            {
                // The status is set to Success and rendered once, then returned to Init so the
                // next punch starts from a clean state.
                ClockingStatus = ClockingStatusEnum.Success;
                StateHasChanged();

                ClockingStatus = ClockingStatusEnum.Init;

                // Rotates the offered action. ClockIn with no pending check-in becomes ClockOut,
                // and ClockOut becomes ClockIn. Any other case, such as CheckIn or ClockIn with
                // NextCheckInTimeUtc set, becomes CheckIn with the user still clocked in.
                switch (ClockingType)
                {
                    case ClockingTypeEnum.ClockIn when NextCheckInTimeUtc is null:
                        ClockingType = ClockingTypeEnum.ClockOut;
                        IsClockedIn = true;
                        break;
                    case ClockingTypeEnum.ClockOut:
                        ClockingType = ClockingTypeEnum.ClockIn;
                        IsClockedIn = false;
                        break;
                    default:
                        ClockingType = ClockingTypeEnum.CheckIn;
                        IsClockedIn = true;
                        break;
                }
                // The values set above stand only until the rebuild's pin-info mapping replaces
                // whatever it maps.
                await InitializeDashboard();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            var pageLoadStopwatch = Stopwatch.StartNew();

            Logger.LogDebug("{page} initializing", GetType().Name);

            StatusBarService.StatusBarColor = Color.FromArgb("#235791");
            StatusBarService.BackgroundColor = Color.FromArgb("#235791");

            // Must run before the first load, because ProcessScheduleStatus relies on the timer
            // existing in order to start polling.
            InitializeMonitors();

            await InitializeDashboard();
            await base.OnInitializedAsync();

            Logger.LogDebug("{page} initialization took {ms}ms", GetType().Name, pageLoadStopwatch.ElapsedMilliseconds);
            
            // On app resume both monitors reconnect. The messenger holds this page as the
            // recipient through a weak reference.
            WeakReferenceMessenger.Default.Register<ResumeEvent>(this, (_, _) =>
            {
                ScheduleStatusMonitor.Reconnect();
                PunchStatusMonitor.Reconnect();
            });
        }

        /// <summary>
        /// Loads pin info, then post orders, broadcasts and tours. It returns at once if another
        /// load or a punch is in progress.
        /// </summary>
        private async Task InitializeDashboard()
        {
            if (IsBusy) return;

            var stopWatch = Stopwatch.StartNew();

            try
            {
                // Clears any leftover Clocking state in the monitor before the new data is
                // applied.
                ScheduleStatusMonitor.ClockingStatus = ClockingStatusEnum.Init;
                IsBusy = true;

                // ReloadPinInfo sets IsBusy back to false before it returns, so the flag no longer
                // guards the remaining steps of this method.
                var pinInfo = await ReloadPinInfo();
                // A null result means the login expired and the user was logged out. The finally
                // block still records the timing.
                if (pinInfo == null) return;

                // When offline, only the pin info fetched without connectivity is shown. Post
                // orders, broadcasts and tours are skipped.
                if (!ConnectivityService.IsConnected)
                {
                    IsBusy = false;
                    return;
                }

                // Post orders and tours are started together so that both requests run at the same
                // time. The tours task is awaited last.
                var postOrdersTask = GuardInfoService.GetPostOrdersAsync(pinInfo.WorkOrderId);

                var initToursTask = InitializeTours();

                var postOrdersResult = await postOrdersTask;
                // Item1 carries the site instructions and Item2 the list of post orders.
                SiteInstructions = postOrdersResult.Item1;
                PostOrders = postOrdersResult.Item2;

                // When the QA skip flag is set, ShowBroadcasts keeps whatever value it had before.
                if (!StorageService.IsQaSkippingRequiredBroadcasts())
                {
                    var (audioBroadcasts, videoBroadcasts) = BroadcastsService.GetIncompleteBroadcasts();

                    // The broadcasts prompt is shown when either the audio or the video list has
                    // any incomplete item.
                    ShowBroadcasts =
                        audioBroadcasts.Any() ||
                        videoBroadcasts.Any();
                }

                await initToursTask;
            }
            catch (Exception ex)
            {
                Logger.LogAdaptive(ex, "Failed to initialize dashboard. {message}", ex.Message);
                await DialogService.ErrorAlertAsync("There was an error initializing your dashboard. Please log out and try again.");
            }
            finally
            {
                Logger.LogDebug("{call} took {ms}ms", nameof(DashboardPage) + ".initializeDashboard", stopWatch.ElapsedMilliseconds);
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Fetches pin info, online or not depending on the connectivity flag passed in, and
        /// applies it to the page. It returns null after logging the user out.
        /// </summary>
        private async Task<PinInfo?> ReloadPinInfo()
        {
            var pinInfo = await GuardInfoService.GetPinInfoAsync(ConnectivityService.IsConnected);

            // A null result is treated as an expired login. The user is logged out first, and then
            // the alert is shown.
            if (pinInfo == null)
            {
                Layout?.OnLoggedOut();
                await DialogService.ErrorAlertAsync("Your login has expired. Please log in again.");
                return null;
            }

            // Copies the pin info onto this page's bindable properties through the configured
            // AutoMapper profile.
            Mapper.Map(pinInfo, this);

            // The pin info is stored locally, which lets a later call that passes the offline flag
            // have data to return.
            StorageService.StorePinInfo(pinInfo);


            // May start or stop the polling timer and set PostStatus. See ProcessScheduleStatus.
            await ProcessScheduleStatus(pinInfo);

            IsBusy = false;
            StateHasChanged();

            return pinInfo;
        }

        /// <summary>
        /// Delegates to CheckInHelper with the current post status and the next check-in time.
        /// </summary>
        private bool HasCheckIn()
        {
            return CheckInHelper.HasCheckIn(PostStatus, NextCheckInTimeUtc);
        }

        private async Task InitializeTours()
        {
            // Without a layout the tours flag cannot be shown, but tour reminders are still
            // scheduled.
            if (Layout != null)
            {
                var hasTours = await ToursService.HasTours(false);
                Layout.DoShowTours(hasTours);
            }

            QualavoNotificationService.ScheduleToursReminders();
        }

        /// <summary>
        /// Performs one punch of the given type. It returns without doing anything while another
        /// load or punch holds IsBusy.
        /// </summary>
        private async Task ClockInOut(ClockingTypeEnum clockingType)
        {
            if (IsBusy)
                return;
                
            IsBusy = true;

            ClockingStatus = ClockingStatusEnum.Clocking;
            // Renders the Clocking state before the location lookup, which can take a while.
            StateHasChanged();

            var location = await GeolocationService.GetLocationAsync();

            // This early return happens outside the try, so the finally block does not apply and
            // IsBusy is cleared here by hand.
            if (location == null)
            {
                await DialogService.AlertAsync("Location access failed", "Unable to access location");
                ClockingStatus = ClockingStatusEnum.Init;
                IsBusy = false;
                return;
            }
          
            CurrentLocation = location;
            // Hides any directions left over from an earlier failed punch.
            ShowDirections = false;

            try
            {
                // Cleared before the attempt so that a later forced reload takes the success path
                // unless this attempt fails.
                _lastPunchFailed = false;
                await HandleClock(location, clockingType);
            }
            catch (ClockingException ex)
            {
                _lastPunchFailed = true;
                await DialogService.AlertAsync("Error", ex.Message);
                ClockingStatus = ClockingStatusEnum.Init;
            }
            catch (Exception ex)
            {
                _lastPunchFailed = true;
                Logger.LogAdaptive(ex, "Failed to punch. {message}", ex.Message);
                await DialogService.PunchFailedAlertAsync();

                ClockingStatus = ClockingStatusEnum.Init;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns the service task without awaiting it. Exceptions from the service therefore
        /// surface at the await in ClockInOut, inside its try block.
        /// </summary>
        private Task HandleClock(LocationInfo location, ClockingTypeEnum clockingType)
        {
            // Marks the monitor as clocking before the request is sent, in step with the page's
            // own ClockingStatus.
            ScheduleStatusMonitor.ClockingStatus = ClockingStatusEnum.Clocking;
            switch (clockingType)
            {
                case ClockingTypeEnum.ClockIn:
                    // AttemptedAction records the verb for the chosen punch so the page can show
                    // which action was tried.
                    AttemptedAction = "clock in";
                    return GuardInfoService.ClockIn(location);
                case ClockingTypeEnum.ClockOut:
                    AttemptedAction = "clock out";
                    return GuardInfoService.ClockOut(location);
                case ClockingTypeEnum.CheckIn:
                // Any type other than ClockIn or ClockOut, including CheckIn, is sent as a status
                // check.
                default:
                    AttemptedAction = "check in";
                    return GuardInfoService.StatusCheck(location);
            }
        }


        #region Injections

        /// <summary>
        /// Injected services follow the same change-notifying setter pattern as the bindings.
        /// Blazor assigns them before OnInitializedAsync runs.
        /// </summary>
        [Inject]
        private IStatusBarService StatusBarService
        {
            get => _statusBarService;
            set
            {
                if (Equals(_statusBarService, value)) return;
                _statusBarService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IScheduleStatusMonitor ScheduleStatusMonitor
        {
            get => _scheduleStatusMonitor;
            set
            {
                if (Equals(_scheduleStatusMonitor, value)) return;
                _scheduleStatusMonitor = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IToursService ToursService
        {
            get => _toursService;
            set
            {
                if (Equals(_toursService, value)) return;
                _toursService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IPunchStatusMonitor PunchStatusMonitor
        {
            get => _punchStatusMonitor;
            set
            {
                if (Equals(_punchStatusMonitor, value)) return;
                _punchStatusMonitor = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IGeolocationService GeolocationService
        {
            get => _geolocationService;
            set
            {
                if (Equals(_geolocationService, value)) return;
                _geolocationService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IDataSyncService DataSyncService
        {
            get => _dataSyncService;
            set
            {
                if (Equals(_dataSyncService, value)) return;
                _dataSyncService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IQualavoNotificationService QualavoNotificationService
        {
            get => _qualavoNotificationService;
            set
            {
                if (Equals(_qualavoNotificationService, value)) return;
                _qualavoNotificationService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IConnectivityService ConnectivityService
        {
            get => _connectivityService;
            set
            {
                if (Equals(_connectivityService, value)) return;
                _connectivityService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IDialogService DialogService
        {
            get => _dialogService;
            set
            {
                if (Equals(_dialogService, value)) return;
                _dialogService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IStorageService StorageService
        {
            get => _storageService;
            set
            {
                if (Equals(_storageService, value)) return;
                _storageService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IMapper Mapper
        {
            get => _mapper;
            set
            {
                if (Equals(_mapper, value)) return;
                _mapper = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IBroadcastsService BroadcastsService
        {
            get => _broadcastsService;
            set
            {
                if (Equals(_broadcastsService, value)) return;
                _broadcastsService = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IGuardInfoService GuardInfoService
        {
            get => _guardInfoService;
            set
            {
                if (Equals(_guardInfoService, value)) return;
                _guardInfoService = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Injected here alongside the other services, but this page itself does not use it.
        /// </summary>
        [Inject]
        private PersistentComponentState ApplicationState
        {
            get => _applicationState;
            set
            {
                if (Equals(_applicationState, value)) return;
                _applicationState = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private ILogger<DashboardPage> Logger
        {
            get => _logger;
            set
            {
                if (Equals(_logger, value)) return;
                _logger = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        private IAuthenticationService AuthenticationService
        {
            get => _authenticationService;
            set
            {
                if (Equals(_authenticationService, value)) return;
                _authenticationService = value;
                OnPropertyChanged();
            }
        }
        #endregion
        
        /// <summary>
        /// Detaches exactly the handlers that InitializeMonitors attached, so the monitors and the
        /// connectivity service stop calling into this page.
        /// </summary>
        public void Dispose()
        {
            ConnectivityService.ConnectivityRecovered -= ReInitializeDashboard;

            ScheduleStatusMonitor.ClockingStatusChanged -= ClockingStatusChangedEvent;
            ScheduleStatusMonitor.ScheduleStatusChanged -= ScheduleStatusChangedEvent;
            ScheduleStatusMonitor.ForceReload -= OnScheduleStatusForceReload;

            PunchStatusMonitor.WorkOrderChanged -= OnWorkOrderChanged;
            PunchStatusMonitor.PunchFailed -= OnPunchFailed;

            // Stops the timer so that no further ticks queue pin-info reloads after the page is
            // gone.
            ReloadPinInfoTimer?.Stop();
        }
    }
}
