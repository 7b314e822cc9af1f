/*
 * Runs the Blazor login page at /login. It gathers a three-character-plus-one provisioning code, a
 * four-digit PIN and an optional four-digit takeover PIN one character at a time, then joins them
 * into validatable values. It checks location permission, reads the device location, and sends
 * everything to the authentication service. The result status decides the next UI state: success
 * invokes LoggedIn, while other statuses show schedule choices, takeover PIN entry, takeover
 * schedules or out-of-range GPS data, and a later LoginAsync call carries that extra choice.
 * Certain provisioning codes entered with empty PINs switch the service environment instead of
 * signing in, and a triple tap starts a QA session and clears the form.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Microsoft.Maui.Graphics;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Contract;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ServiceUrls = Qualavo.Mobile.Shared.ServiceUrls;

namespace Qualavo.Mobile.Authentication
{
    /// <summary>
    /// Defines the <see cref="Login" />
    /// </summary>
    [Route("/login")]
    public partial class Login : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the notifying properties below; each field is only written through
        /// its property setter, so every change goes through the equality check and
        /// OnPropertyChanged.
        /// </summary>
        private bool _showTest;
        private bool _showLocationWindow;
        private string _currentFlavor;
        private EventCallback _loggedIn;
        private EventCallback _qaSessionStarted;
        private LocationInfo _currentLocationInfo;
        private GpsInfo _shiftGpsLocationInfo;
        private bool _isOutOfRange;
        private bool _showPermissionsExplanationWindow;
        private int? _selectedScheduleId;
        private bool _showTakeoverInfo;
        private bool _showTakeoverSelect;
        /// <summary>
        /// The four provisioning-code pieces hold the three characters before the dash and the one
        /// after it, so A, B, C and D compose to "ABC-D".
        /// </summary>
        private string? _provisioningCodeOne;
        private string? _provisioningCodeTwo;
        private string? _provisioningCodeThree;
        private string? _provisioningCodeFour;
        /// <summary>
        /// PIN boxes; their setters keep at most one digit each through ParseCharacter, and
        /// LoginAsync concatenates them into UserName.Value.
        /// </summary>
        private string? _pinCharacterOne;
        private string? _pinCharacterTwo;
        private string? _pinCharacterThree;
        private string? _pinCharacterFour;
        /// <summary>
        /// Takeover PIN boxes, filtered to single digits like the PIN boxes and concatenated into
        /// TakeoverPin.Item2.Value before each login attempt.
        /// </summary>
        private string? _takeoverPinCharacterOne;
        private string? _takeoverPinCharacterTwo;
        private string? _takeoverPinCharacterThree;
        private string? _takeoverPinCharacterFour;
        /// <summary>
        /// Sent to AuthenticationService.Login with every attempt; it stays null until something
        /// assigns it, and ClearLogin resets it.
        /// </summary>
        private int? _takeoverId;
        /// <summary>
        /// Filled only from a MultipleSchedules result and cleared on success, on GpsOutOfBounds
        /// and by ClearLogin.
        /// </summary>
        private IEnumerable<EmployeeSchedule> _employeeSchedules;
        private IEnumerable<TakeoverSchedule> _takeoverSchedules;
        private bool _takeoverFailed;
        private bool _closeModal;
        private IClientSettingsService _clientSettingsService;
        private IStatusBarService _statusBarService;
        private IJSRuntime _jsRuntime;
        private IStorageService _storageService;
        private IQualavoDependencyService _dependencyService;
        private IGeolocationService _geolocationService;
        private IDialogService _dialogService;
        private IPermissionsService _permissionCheck;
        private ILogger<Login> _logger;
        private IAuthenticationService _authenticationService;

        /// <summary>
        /// Gets or sets a value indicating whether show test
        /// </summary>
        private bool ShowTest
        {
            get => _showTest;
            set
            {
                // Each setter in this class starts with this equality check, so assigning the
                // current value does nothing and OnPropertyChanged is raised only on a real
                // change.
                if (_showTest == value)
                {
                    return;
                }

                _showTest = value;
                OnPropertyChanged(nameof(ShowTest));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show location window
        /// </summary>
        private bool ShowLocationWindow
        {
            get => _showLocationWindow;
            set
            {
                if (_showLocationWindow == value)
                {
                    return;
                }

                _showLocationWindow = value;
                OnPropertyChanged(nameof(ShowLocationWindow));
            }
        }

        /// <summary>
        /// Gets or sets the current flavor
        /// </summary>
        private string CurrentFlavor
        {
            get => _currentFlavor;
            set
            {
                // Ordinal comparison, so flavors that differ only in letter case count as
                // different and raise a change.
                if (string.Equals(_currentFlavor, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _currentFlavor = value;
                OnPropertyChanged(nameof(CurrentFlavor));
            }
        }

        /// <summary>
        /// Gets or sets the logged in
        /// </summary>
        [Parameter]
        public EventCallback LoggedIn
        {
            get => _loggedIn;
            set
            {
                // Blazor assigns [Parameter] properties every time the parent passes parameters,
                // so this check avoids re-notifying when the parent supplies an equal callback.
                if (EqualityComparer<EventCallback>.Default.Equals(_loggedIn, value))
                {
                    return;
                }

                _loggedIn = value;
                OnPropertyChanged(nameof(LoggedIn));
            }
        }

        /// <summary>
        /// Gets or sets the qa session started
        /// </summary>
        [Parameter]
        public EventCallback QaSessionStarted
        {
            get => _qaSessionStarted;
            set
            {
                if (EqualityComparer<EventCallback>.Default.Equals(_qaSessionStarted, value))
                {
                    return;
                }

                _qaSessionStarted = value;
                OnPropertyChanged(nameof(QaSessionStarted));
            }
        }

        /// <summary>
        /// Gets or sets the current location info
        /// </summary>
        private LocationInfo CurrentLocationInfo
        {
            get => _currentLocationInfo;
            set
            {
                // Equals on these reference types uses the type's own Equals or reference
                // identity, so a new instance with the same contents still counts as a change.
                if (Equals(_currentLocationInfo, value))
                {
                    return;
                }

                _currentLocationInfo = value;
                OnPropertyChanged(nameof(CurrentLocationInfo));
            }
        }

        /// <summary>
        /// Gets or sets the shift gps location info
        /// </summary>
        private GpsInfo ShiftGpsLocationInfo
        {
            get => _shiftGpsLocationInfo;
            set
            {
                if (Equals(_shiftGpsLocationInfo, value))
                {
                    return;
                }

                _shiftGpsLocationInfo = value;
                OnPropertyChanged(nameof(ShiftGpsLocationInfo));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is out of range
        /// </summary>
        private bool IsOutOfRange
        {
            get => _isOutOfRange;
            set
            {
                if (_isOutOfRange == value)
                {
                    return;
                }

                _isOutOfRange = value;
                OnPropertyChanged(nameof(IsOutOfRange));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show permissions explanation window
        /// </summary>
        private bool ShowPermissionsExplanationWindow
        {
            get => _showPermissionsExplanationWindow;
            set
            {
                if (_showPermissionsExplanationWindow == value)
                {
                    return;
                }

                _showPermissionsExplanationWindow = value;
                OnPropertyChanged(nameof(ShowPermissionsExplanationWindow));
            }
        }

        /// <summary>
        /// Gets or sets the selected schedule id
        /// </summary>
        private int? SelectedScheduleId
        {
            get => _selectedScheduleId;
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a number as
                // different, so clearing an already-null id raises no notification.
                if (Nullable.Equals(_selectedScheduleId, value))
                {
                    return;
                }

                _selectedScheduleId = value;
                OnPropertyChanged(nameof(SelectedScheduleId));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show takeover info
        /// </summary>
        private bool ShowTakeoverInfo
        {
            get => _showTakeoverInfo;
            set
            {
                if (_showTakeoverInfo == value)
                {
                    return;
                }

                _showTakeoverInfo = value;
                OnPropertyChanged(nameof(ShowTakeoverInfo));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show takeover select
        /// </summary>
        private bool ShowTakeoverSelect
        {
            get => _showTakeoverSelect;
            set
            {
                if (_showTakeoverSelect == value)
                {
                    return;
                }

                _showTakeoverSelect = value;
                OnPropertyChanged(nameof(ShowTakeoverSelect));
            }
        }

        /// <summary>
        /// The UpdateProvisioningCode
        /// </summary>
        private void UpdateProvisioningCode()
        {
            // record the entered provisioning code
            CompanyDomain.Value = $"{ProvisioningCodeOne}{ProvisioningCodeTwo}{ProvisioningCodeThree}-{ProvisioningCodeFour}";
        }

        /// <summary>
        /// The UpdateTakeoverPin
        /// </summary>
        private void UpdateTakeoverPin() => TakeoverPin.Item2.Value = TakeoverPinCharacterOne
            + TakeoverPinCharacterTwo
            + TakeoverPinCharacterThree
            + TakeoverPinCharacterFour;

        /// <summary>
        /// The UpdatePin
        /// </summary>
        private void UpdatePin() => UserName.Value = PinCharacterOne + PinCharacterTwo + PinCharacterThree + PinCharacterFour;

        /// <summary>
        /// The ParseCharacter
        /// </summary>
        /// <param name="value">The value<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        private string? ParseCharacter(string? value)
        {
            // Looks only at the last character of the input, so typing a second digit into a box
            // replaces the first. If the input is null, value?.LastOrDefault() gives a null char?,
            // whose ToString is empty. An empty string gives the '\0' character. In both cases
            // int.TryParse fails and the box becomes null, as it does for any letter or sign.
            if (!int.TryParse(value?.LastOrDefault().ToString(), out _))
            {
                return null;
            }

            // Reached only when the last character parsed as a digit. For example, "47" stores "7"
            // and "4a" stores null.
            return value?.Last().ToString();
        }

        /// <summary>
        /// Gets or sets the ProvisioningCodeOne
        /// </summary>
        public string? ProvisioningCodeOne
        {
            get => _provisioningCodeOne;
            set
            {
                if (string.Equals(_provisioningCodeOne, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _provisioningCodeOne = value;
                OnPropertyChanged(nameof(ProvisioningCodeOne));
            }
        }

        /// <summary>
        /// Gets or sets the ProvisioningCodeTwo
        /// </summary>
        public string? ProvisioningCodeTwo
        {
            get => _provisioningCodeTwo;
            set
            {
                if (string.Equals(_provisioningCodeTwo, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _provisioningCodeTwo = value;
                OnPropertyChanged(nameof(ProvisioningCodeTwo));
            }
        }

        /// <summary>
        /// Gets or sets the ProvisioningCodeThree
        /// </summary>
        public string? ProvisioningCodeThree
        {
            get => _provisioningCodeThree;
            set
            {
                if (string.Equals(_provisioningCodeThree, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _provisioningCodeThree = value;
                OnPropertyChanged(nameof(ProvisioningCodeThree));
            }
        }

        /// <summary>
        /// Gets or sets the ProvisioningCodeFour
        /// </summary>
        public string? ProvisioningCodeFour
        {
            get => _provisioningCodeFour;
            set
            {
                if (string.Equals(_provisioningCodeFour, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _provisioningCodeFour = value;
                // FirstEnterPinLabelText is computed from this field, so its change is announced
                // as well. A fourth code character of "s" or "S" switches the label to the
                // position PIN wording.
                OnPropertyChanged(nameof(FirstEnterPinLabelText));
                OnPropertyChanged(nameof(ProvisioningCodeFour));
            }
        }

        /// <summary>
        /// Gets or sets the PinCharacterOne
        /// </summary>
        public string? PinCharacterOne
        {
            get => _pinCharacterOne;
            set
            {
                if (string.Equals(_pinCharacterOne, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                // The equality check above compares the raw input with the stored filtered
                // character. For example, typing into a box holding "4" sends "47", which differs,
                // so "7" is stored.
                _pinCharacterOne = ParseCharacter(value);
                OnPropertyChanged(nameof(PinCharacterOne));
            }
        }

        /// <summary>
        /// Gets or sets the PinCharacterTwo
        /// </summary>
        public string? PinCharacterTwo
        {
            get => _pinCharacterTwo;
            set
            {
                if (string.Equals(_pinCharacterTwo, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _pinCharacterTwo = ParseCharacter(value);
                OnPropertyChanged(nameof(PinCharacterTwo));
            }
        }

        /// <summary>
        /// Gets or sets the PinCharacterThree
        /// </summary>
        public string? PinCharacterThree
        {
            get => _pinCharacterThree;
            set
            {
                if (string.Equals(_pinCharacterThree, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _pinCharacterThree = ParseCharacter(value);
                OnPropertyChanged(nameof(PinCharacterThree));
            }
        }

        /// <summary>
        /// Gets or sets the PinCharacterFour
        /// </summary>
        public string? PinCharacterFour
        {
            get => _pinCharacterFour;
            set
            {
                if (string.Equals(_pinCharacterFour, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _pinCharacterFour = ParseCharacter(value);
                OnPropertyChanged(nameof(PinCharacterFour));
            }
        }

        /// <summary>
        /// Gets or sets the TakeoverPinCharacterOne
        /// </summary>
        public string? TakeoverPinCharacterOne
        {
            get => _takeoverPinCharacterOne;
            set
            {
                if (string.Equals(_takeoverPinCharacterOne, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _takeoverPinCharacterOne = ParseCharacter(value);
                OnPropertyChanged(nameof(TakeoverPinCharacterOne));
            }
        }

        /// <summary>
        /// Gets or sets the TakeoverPinCharacterTwo
        /// </summary>
        public string? TakeoverPinCharacterTwo
        {
            get => _takeoverPinCharacterTwo;
            set
            {
                if (string.Equals(_takeoverPinCharacterTwo, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _takeoverPinCharacterTwo = ParseCharacter(value);
                OnPropertyChanged(nameof(TakeoverPinCharacterTwo));
            }
        }

        /// <summary>
        /// Gets or sets the TakeoverPinCharacterThree
        /// </summary>
        public string? TakeoverPinCharacterThree
        {
            get => _takeoverPinCharacterThree;
            set
            {
                if (string.Equals(_takeoverPinCharacterThree, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _takeoverPinCharacterThree = ParseCharacter(value);
                OnPropertyChanged(nameof(TakeoverPinCharacterThree));
            }
        }

        /// <summary>
        /// Gets or sets the TakeoverPinCharacterFour
        /// </summary>
        public string? TakeoverPinCharacterFour
        {
            get => _takeoverPinCharacterFour;
            set
            {
                if (string.Equals(_takeoverPinCharacterFour, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _takeoverPinCharacterFour = ParseCharacter(value);
                OnPropertyChanged(nameof(TakeoverPinCharacterFour));
            }
        }

        /// <summary>
        /// Gets the FirstEnterPinLabelText
        /// </summary>
        public string FirstEnterPinLabelText => _provisioningCodeFour?.ToUpper() == "S" ? "Enter the Position PIN" : "Enter your Employee PIN";

        /// <summary>
        /// Gets or sets the TakeoverId
        /// </summary>
        public int? TakeoverId
        {
            get => _takeoverId;
            set
            {
                // Same nullable comparison as SelectedScheduleId, so repeated nulls raise nothing.
                if (Nullable.Equals(_takeoverId, value))
                {
                    return;
                }

                _takeoverId = value;
                OnPropertyChanged(nameof(TakeoverId));
            }
        }

        /// <summary>
        /// Defines the _userName
        /// </summary>
        private ValidatableObject<string> _userName = new ValidatableObject<string>();

        /// <summary>
        /// Defines the _companyDomain
        /// </summary>
        private ValidatableObject<string> _companyDomain = new ValidatableObject<string>();

        /// <summary>
        /// Defines the _takeoverPin
        /// </summary>
        private ValidatableBoolPair<string> _takeoverPin = new ValidatableBoolPair<string>();

        /// <summary>
        /// Defines the _requireAllLocationsPermission
        /// </summary>
        private bool _requireAllLocationsPermission = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Login"/> class.
        /// </summary>
        public Login()
        {
            // Rules are registered once per instance here. LoginAsync runs them through Validate,
            // and the messages are the texts a failed rule carries.
            UserName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter your PIN" });

            // The takeover PIN gets its own rule type, matching that LoginAsync sends this value
            // alongside the regular PIN and enables it through Item1.
            TakeoverPin.Validations.Add(new ItemEnabledAndNotEmptyValidationRule<string>
            {
                ValidationMessage = "Please enter a takeover PIN, or click 'Clear' to start over"
            });

            // The provisioning code gets two rules, one for emptiness and one for spaces. They
            // check the composed string, which always contains the dash.
            CompanyDomain.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter a provisioning code" });
            CompanyDomain.Validations.Add(new DoesNotContainEmptySpaceRule<string> { ValidationMessage = "Please remove extra spaces" });
        }

        /// <summary>
        /// Gets or sets the UserName
        /// </summary>
        public ValidatableObject<string> UserName
        {
            // UserName holds the joined PIN; LoginAsync rebuilds its Value from the four PIN boxes
            // on every attempt.
            get => _userName;
            set
            {
                if (Equals(_userName, value))
                {
                    return;
                }

                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// Gets or sets the CompanyDomain
        /// </summary>
        public ValidatableObject<string> CompanyDomain
        {
            // CompanyDomain holds the composed provisioning code; it is filled from storage on
            // first render and rebuilt by LoginAsync before validation.
            get => _companyDomain;
            set
            {
                if (Equals(_companyDomain, value))
                {
                    return;
                }

                _companyDomain = value;
                OnPropertyChanged(nameof(CompanyDomain));
            }
        }

        /// <summary>
        /// Gets or sets the EmployeeSchedules
        /// </summary>
        public IEnumerable<EmployeeSchedule> EmployeeSchedules
        {
            // Assigning a new sequence notifies the page; LoginAsync sets it from a
            // MultipleSchedules result and clears it on success and on GpsOutOfBounds.
            get => _employeeSchedules;
            set
            {
                if (Equals(_employeeSchedules, value))
                {
                    return;
                }

                _employeeSchedules = value;
                OnPropertyChanged(nameof(EmployeeSchedules));
            }
        }

        /// <summary>
        /// Gets or sets the TakeoverSchedules
        /// </summary>
        public IEnumerable<TakeoverSchedule> TakeoverSchedules
        {
            // The items are labelled in place by LoginAsync after assignment, so their Grouping
            // and Display are set after this notification has already fired.
            get => _takeoverSchedules;
            set
            {
                if (Equals(_takeoverSchedules, value))
                {
                    return;
                }

                _takeoverSchedules = value;
                OnPropertyChanged(nameof(TakeoverSchedules));
            }
        }

        /// <summary>
        /// Gets or sets the TakeoverPin
        /// </summary>
        public ValidatableBoolPair<string> TakeoverPin
        {
            // Item1 is the flag LoginAsync sets to true when the server reports a takeover is
            // possible; Item2 carries the joined takeover PIN.
            get => _takeoverPin;
            set
            {
                if (Equals(_takeoverPin, value))
                {
                    return;
                }

                _takeoverPin = value;
                OnPropertyChanged(nameof(TakeoverPin));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether TakeoverFailed
        /// </summary>
        public bool TakeoverFailed
        {
            // LoginAsync sets this before each request and again from the result, so it reflects
            // the latest attempt.
            get => _takeoverFailed;
            set
            {
                if (_takeoverFailed == value)
                {
                    return;
                }

                _takeoverFailed = value;
                OnPropertyChanged(nameof(TakeoverFailed));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RequireAllLocationsPermission
        /// </summary>
        public bool RequireAllLocationsPermission
        {
            // Defaults to true through its field initializer; when false,
            // IsLocationPermissionGranted skips every permission check.
            get => _requireAllLocationsPermission;
            set
            {
                if (_requireAllLocationsPermission == value)
                {
                    return;
                }

                _requireAllLocationsPermission = value;
                OnPropertyChanged(nameof(RequireAllLocationsPermission));
            }
        }

        /// <summary>
        /// The OnInitializedAsync
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        protected override async Task OnInitializedAsync()
        {
            // Sets the status bar colors each time this page initializes.
            StatusBarService.StatusBarColor = Color.FromArgb("#EE222222");
            StatusBarService.BackgroundColor = Color.FromArgb("#FFF");

            string flavor = StorageService.GetFlavor();
            // A blank or whitespace stored flavor falls back to "protos", so CurrentFlavor is
            // never blank after initialization.
            CurrentFlavor = string.IsNullOrWhiteSpace(flavor) ? "protos" : flavor;

            // Clears any busy state left by an earlier page before the first render.
            IsBusy = false;

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// The RequestLocation
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task RequestLocation()
        {
            // Hides the location window first, however this method was reached.
            RejectShowLocation();

            // This is the only place in the page that asks the platform for permission; every
            // other path only checks the current status.
            if (await PermissionCheck.RequestLocationInUsePermissionAsync() != PermissionStatusEnum.Granted)
            {
                await DialogService.LocationPermissionAlertAsync();
            }
            else
            {
                // With permission granted, LoginAsync restarts from the beginning and now passes
                // IsLocationPermissionGranted. The outer LoginAsync that led here still receives
                // false and returns, so the attempt runs only once.
                await LoginAsync();
            }

            // Once this is cleared, a later denied or unknown status makes
            // IsLocationPermissionGranted call RequestLocation directly instead of opening the
            // location window.
            ShowPermissionsExplanationWindow = false;
        }

        /// <summary>
        /// The ClearLogin
        /// </summary>
        private void ClearLogin()
        {
            // A chained assignment hands null to every target from right to left: the provisioning
            // pieces, the takeover PIN value and the PIN value.
            UserName.Value = TakeoverPin.Item2.Value = ProvisioningCodeOne = ProvisioningCodeTwo = ProvisioningCodeThree = ProvisioningCodeFour = null;

            // Null passes through ParseCharacter as null, so these setters clear the boxes like
            // plain fields do.
            TakeoverPinCharacterOne = TakeoverPinCharacterTwo = TakeoverPinCharacterThree = TakeoverPinCharacterFour = null;
            PinCharacterOne = PinCharacterTwo = PinCharacterThree = PinCharacterFour = null;
            EmployeeSchedules = null;
            SelectedScheduleId = null;
            TakeoverSchedules = null;
            TakeoverId = null;
            // Turns off takeover PIN entry and hides both takeover panels in one chained
            // assignment.
            TakeoverPin.Item1 = ShowTakeoverInfo = ShowTakeoverSelect = false;
            // Also drops out-of-range GPS data so the next attempt starts without it.
            ShiftGpsLocationInfo = null;
            CurrentLocationInfo = null;
            IsOutOfRange = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the modal window will be closed
        /// </summary>
        public virtual bool CloseModal
        {
            // Follows the same notify-on-change pattern as the other properties.
            get => _closeModal;
            set
            {
                if (_closeModal == value)
                {
                    return;
                }

                _closeModal = value;
                OnPropertyChanged(nameof(CloseModal));
            }
        }

        /// <summary>
        /// The ScheduleSelected
        /// </summary>
        /// <param name="employeeScheduleId">The employeeScheduleId<see cref="int"/></param>
        private void ScheduleSelected(int employeeScheduleId)
        {
            // The chosen id travels with the next LoginAsync request so the server can pick among
            // the schedules it returned.
            SelectedScheduleId = employeeScheduleId;
            // Requests a re-render because this handler only changes state and does not await
            // anything.
            StateHasChanged();
        }

        /// <summary>
        /// The LoginAsync
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task LoginAsync()
        {
            // Every failure inside this block becomes a LoginFailedAlertAsync dialog through the
            // catch clauses, and IsBusy is always reset in finally.
            try
            {
                // Marks the page busy for the whole attempt, including the early returns below.
                IsBusy = true;
                // Clears the previous attempt's range result and locations so stale out-of-range
                // data is not shown if this attempt fails early.
                IsOutOfRange = false;
                ShiftGpsLocationInfo = null;
                CurrentLocationInfo = null;

                // Rebuilds all three values from the single-character boxes, so they match the
                // boxes even if no Update helper ran. String + null adds nothing, so empty PIN
                // boxes give "". Empty provisioning pieces still leave the dash, for example "-".
                UserName.Value = PinCharacterOne + PinCharacterTwo + PinCharacterThree + PinCharacterFour;
                TakeoverPin.Item2.Value = TakeoverPinCharacterOne + TakeoverPinCharacterTwo + TakeoverPinCharacterThree + TakeoverPinCharacterFour;
                CompanyDomain.Value = $"{ProvisioningCodeOne}{ProvisioningCodeTwo}{ProvisioningCodeThree}-{ProvisioningCodeFour}";

                // Environment-switch codes return here, before validation and before any network
                // call; finally still resets IsBusy.
                if (IsMagicLoginForTesting())
                {
                    return;
                }

                // The || operators stop at the first invalid object. For example, an empty PIN
                // means TakeoverPin and CompanyDomain are not validated in this pass.
                if (!UserName.Validate() || !TakeoverPin.Validate() || !CompanyDomain.Validate())
                {
                    return;
                }

                // Sends the composed code, such as "ABC-D". The returned customer key is used in
                // the Login request below, and the flavor is used on success.
                ProvisioningInfoResponse? provisioningInfo = await ClientSettingsService.SetupMobileClient(CompanyDomain.Value);

                if (provisioningInfo == null)
                {
                    // Thrown inside the try, so the LoginException clause below catches it and
                    // shows the message.
                    throw new LoginException("Invalid Provisioning Code");
                }

                // When permission is missing, IsLocationPermissionGranted has already shown a
                // window, alerted or retried through RequestLocation, so this attempt just stops.
                if (!await IsLocationPermissionGranted())
                {
                    return;
                }

                LocationInfo? locationInfo = await GeolocationService.GetLocationAsync();

                if (locationInfo == null)
                {
                    // Same route as the provisioning failure: caught below and shown as a login
                    // failure.
                    throw new LoginException("Unable to retrieve location.");
                }

                // Marks the attempt as failed in advance unless takeover PIN entry is enabled. The
                // Success and takeover-failure branches then set it explicitly.
                TakeoverFailed = !TakeoverPin.Item1;
                CurrentLocationInfo = locationInfo;

                // SelectedScheduleId, TakeoverId and the takeover PIN stay null or empty on a
                // first attempt. They carry the user's choices once an earlier result has asked
                // for them.
                var result = await AuthenticationService.Login(
                    provisioningInfo.CustomerKey,
                    UserName.Value,
                    locationInfo.Longitude,
                    locationInfo.Latitude,
                    CompanyDomain.Value,
                    SelectedScheduleId,
                    TakeoverId,
                    TakeoverPin.Item2.Value);

                // Each status leaves the page in a state that the next LoginAsync call builds on.
                // Statuses not listed fall to the generic invalid PIN alert.
                switch (result.Status)
                {
                    case LoginResultEnum.Success:
                        // Stores the flavor before LoggedIn runs, so the parent callback finds the
                        // new flavor already saved; an empty flavor keeps the stored one.
                        SetFlavor(provisioningInfo);
                        EmployeeSchedules = null;
                        TakeoverFailed = false;
                        TakeoverPin.Item1 = false;
                        // Clears the takeover state so a later login on this page does not resend
                        // the old takeover PIN.
                        TakeoverPin.Item2.Value = string.Empty;

                        await LoggedIn.InvokeAsync();
                        break;
                    case LoginResultEnum.InvalidPinTakeoverPossible:
                        // Enables takeover PIN entry. The next attempt's pre-call assignment then
                        // leaves TakeoverFailed false, and the takeover PIN is sent.
                        TakeoverPin.Item1 = true;
                        break;
                    case LoginResultEnum.TakeoverSelect:
                        // The selection list appears only when the takeover PIN passed validation
                        // and the takeover info panel has been opened by DisplayTakeoverPin.
                        ShowTakeoverSelect = TakeoverPin.Item2.IsValid && ShowTakeoverInfo;
                        TakeoverSchedules = result.TakeoverSchedules;

                        if (TakeoverSchedules != null)
                        {
                            foreach (var item in TakeoverSchedules)
                            {
                                // An assigned employee id puts a schedule in the "Filled" group
                                // and no id puts it in "Unfilled"; the display text follows the
                                // same test.
                                item.Grouping = item.AssignedEmployeeId.HasValue ? "Filled" : "Unfilled";
                                item.Display = FormatTakeoverOption(
                                    item.StartDateLocal,
                                    item.EndDateLocal,
                                    item.AssignedEmployeeId,
                                    item.AssignedEmployeeFirstName,
                                    item.AssignedEmployeeLastName);
                            }
                        }
                        break;
                    case LoginResultEnum.InvalidPinTakeoverFailed:
                        // The server rejected the takeover PIN; the flag is set so the page can
                        // show that state.
                        TakeoverFailed = true;
                        break;
                    case LoginResultEnum.InvalidPinTakeoverNoLongerPossible:
                        // The user sees the alert first, then the flag is set, so the page
                        // reflects the failure after the dialog.
                        await DialogService.LoginFailedAlertAsync("It is no longer possible to take over this shift");
                        TakeoverFailed = true;
                        break;
                    case LoginResultEnum.MultipleSchedules:
                        // The page shows these schedules; ScheduleSelected stores the choice for
                        // the next request.
                        EmployeeSchedules = result.EmployeeSchedules;
                        break;
                    case LoginResultEnum.GpsOutOfBounds:
                        // Keeps the shift's GPS data next to CurrentLocationInfo, which was set
                        // before the request, so both points can be shown. The schedule list is
                        // hidden.
                        ShiftGpsLocationInfo = result.Gps;
                        IsOutOfRange = true;
                        EmployeeSchedules = null;
                        break;
                    default:
                        await DialogService.LoginFailedAlertAsync("Invalid PIN");
                        break;
                }
            }
            catch (ModelStateException ex)
            {
                // Shows the first message of the first error entry, or "Unknown Error" when that
                // entry's message list is empty.
                await DialogService.LoginFailedAlertAsync(ex.Errors.FirstOrDefault().Value.FirstOrDefault() ?? "Unknown Error");
            }
            catch (ConnectivityException ex)
            {
                // C# uses the first catch clause whose type matches, so the specific exceptions
                // show their own messages before the general clause below.
                await DialogService.LoginFailedAlertAsync(ex.Message);
            }
            catch (MobileClientException ex)
            {
                await DialogService.LoginFailedAlertAsync(ex.Message);
            }
            catch (LoginException ex)
            {
                await DialogService.LoginFailedAlertAsync(ex.Message);
            }
            catch (System.Exception)
            {
                // Any other exception shows a generic text.
                await DialogService.LoginFailedAlertAsync("Unknown Error");
            }
            finally
            {
                // Runs on every exit path, including the test-code return, validation failures,
                // permission stops and caught exceptions.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true only when login may go on. Unknown and Denied statuses either open the
        /// location window (when ShowPermissionsExplanationWindow is still set from first render)
        /// or go through RequestLocation. Restricted and Disabled only show an alert.
        /// </summary>
        private async Task<bool> IsLocationPermissionGranted()
        {
            if (RequireAllLocationsPermission)
            {
                switch (await PermissionCheck.CheckLocationInUsePermissionAsync())
                {
                    case PermissionStatusEnum.Unknown:
                    case PermissionStatusEnum.Denied:
                        // On the first denied attempt after rendering, this flag is still true, so
                        // the page opens its own window instead of the platform prompt.
                        if (ShowPermissionsExplanationWindow)
                        {
                            ShowLocationWindow = true;
                        }
                        else
                        {
                            //Ask user to allow location access
                            await RequestLocation();
                        }
                        // Returns false even when RequestLocation has already completed a nested
                        // login, so the outer attempt does not run twice.
                        return false;

                    case PermissionStatusEnum.Restricted:
                    case PermissionStatusEnum.Disabled:
                        // No permission request is made for these statuses; the user only gets the
                        // alert.
                        await DialogService.LocationPermissionAlertAsync();
                        return false;

                    case PermissionStatusEnum.Granted:
                    // Granted and any status not listed above let login go on.
                    default:
                        return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The SetFlavor
        /// </summary>
        /// <param name="response">The response<see cref="ProvisioningInfoResponse"/></param>
        private void SetFlavor(ProvisioningInfoResponse response)
        {
            //Set the style variable
            if (!string.IsNullOrEmpty(response.Flavor))
            {
                // Only a non-empty flavor overwrites the stored one.
                StorageService.SetFlavor(response.Flavor);
            }
        }

        /// <summary>
        /// Returns true when both PINs are empty and the provisioning code is one of the
        /// environment codes. It switches ServiceUrls and LoginAsync then stops. The code has
        /// already been composed in the three-characters-dash-one shape.
        /// </summary>
        private bool IsMagicLoginForTesting()
        {
            // Any PIN or takeover PIN digit disables every branch here, so these codes then go
            // through normal validation and provisioning.
            if (string.IsNullOrEmpty(UserName.Value) && string.IsNullOrEmpty(TakeoverPin.Item2.Value))
            {
                // String == is an ordinal, case-sensitive comparison, so only the exact uppercase
                // code matches.
                if (CompanyDomain.Value == "TES-T")
                {
                    ServiceUrls.SetEnvironment(ServiceUrls.TestEnvironment);
                    return true;
                }

                // Checked after "TES-T", so that code never reaches this prefix test. Lowercase
                // "qa" or "dev" does not match.
                if (CompanyDomain.Value?.StartsWith("QA") == true || CompanyDomain.Value?.StartsWith("DEV") == true)
                {
                    // The environment name is the code without its dash, lowercased. For example,
                    // "QA1-2" becomes "qa12" and "DEV-3" becomes "dev3".
                    ServiceUrls.SetEnvironment(CompanyDomain.Value.Replace("-", string.Empty).ToLowerInvariant());
                    return true;
                }

                // Maps this exact code to the development environment constant.
                if (CompanyDomain.Value == "LOC-D")
                {
                    ServiceUrls.SetEnvironment(ServiceUrls.DevEnvironment);
                    return true;
                }

                // Resets ServiceUrls to its default environment rather than setting a named one.
                if (CompanyDomain.Value == "PRO-D")
                {
                    ServiceUrls.ResetEnvironment();
                    return true;
                }
            }

            // Also returned when the PINs are empty but the code matches none of the cases, so
            // LoginAsync goes on to validation.
            return false;
        }

        /// <summary>
        /// The FlavorTripleTapped
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task FlavorTripleTapped()
        {
            // Starts the QA session in storage before the form is cleared and the parent is
            // notified.
            StorageService.StartQaSession();
            Logger.LogInformation("QA Session Started.");

            // Clear the login info
            ClearLogin();

            // The parent's QaSessionStarted callback runs after the form state has been reset.
            await QaSessionStarted.InvokeAsync();
        }

        /// <summary>
        /// The DisplayTakeoverPin
        /// </summary>
        private void DisplayTakeoverPin() => ShowTakeoverInfo = true;

        #region Permission request modal window

        /// <summary>
        /// Only hides the location window; it does not change ShowPermissionsExplanationWindow.
        /// </summary>
        private void RejectShowLocation() => ShowLocationWindow = false;

        #endregion Permission request modal window

        /// <summary>
        /// The OnAfterRenderAsync
        /// </summary>
        /// <param name="firstRender">The firstRender<see cref="bool"/></param>
        /// <returns>The <see cref="Task"/></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs once, after the first render, so loading the stored domain and setting the
            // permission flag do not repeat on later renders.
            if (firstRender)
            {
                // Keeps a provisioning code that is already set, so the stored one only fills an
                // empty form.
                if (CompanyDomain.Value == null)
                {
                    GetCompanyDomain();
                }

                // Arms the explanation-window path in IsLocationPermissionGranted. RequestLocation
                // clears this flag after its first request.
                ShowPermissionsExplanationWindow = true;
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// The GetCompanyDomain
        /// </summary>
        private void GetCompanyDomain()
        {
            // The stored value is read into CompanyDomain directly; the boxes are derived from it
            // below.
            CompanyDomain.Value = StorageService.GetCompanyDomain();

            // When nothing is stored, the boxes stay empty and no re-render is requested.
            if (CompanyDomain.Value == null)
            {
                return;
            }

            // Assumes the stored value has the shape LoginAsync composes. For "ABC-D", indexes 0
            // to 2 give A, B and C, index 3 is the dash and is skipped, and index 4 gives D.
            var cd = CompanyDomain.Value.ToArray();
            ProvisioningCodeOne = $"{cd[0]}";
            ProvisioningCodeTwo = $"{cd[1]}";
            ProvisioningCodeThree = $"{cd[2]}";
            ProvisioningCodeFour = $"{cd[4]}";
            // Needed because this runs from OnAfterRenderAsync, where state changes are not
            // rendered unless a new render is requested.
            StateHasChanged();
        }

        /// <summary>
        /// The FormatTakeoverOption
        /// </summary>
        /// <param name="startDateLocal">The startDateLocal<see cref="DateTime?"/></param>
        /// <param name="endDateLocal">The endDateLocal<see cref="DateTime?"/></param>
        /// <param name="assignedEmployeeId">The assignedEmployeeId<see cref="int?"/></param>
        /// <param name="assignedEmployeeFirstName">The assignedEmployeeFirstName<see cref="string?"/></param>
        /// <param name="assignedEmployeeLastName">The assignedEmployeeLastName<see cref="string?"/></param>
        /// <returns>The <see cref="string"/></returns>
        private string FormatTakeoverOption(DateTime? startDateLocal, DateTime? endDateLocal, int? assignedEmployeeId, string? assignedEmployeeFirstName, string? assignedEmployeeLastName)
        {
            // Uses the names only when an employee id is present. Without an id, the text is "
            // (Unfilled)" even if names were supplied.
            var assignedEmployeeText = assignedEmployeeId.HasValue ? $" ({assignedEmployeeFirstName} {assignedEmployeeLastName})" : " (Unfilled)";
            // "H:mm" gives a 24-hour time without a leading zero. A 7:05 to 15:30 shift assigned
            // to an employee shows as "7:05 - 15:30 (First Last)". If either date is missing, the
            // result is empty whatever the assignee.
            return startDateLocal.HasValue && endDateLocal.HasValue ? $"{startDateLocal.Value:H:mm} - {endDateLocal.Value:H:mm}{assignedEmployeeText}" : string.Empty;
        }

        /// <summary>
        /// Gets or sets the ClientSettingsService
        /// </summary>
        [Inject]
        private IClientSettingsService ClientSettingsService
        {
            // Blazor fills [Inject] properties, private ones included, after construction and
            // before OnInitializedAsync. The constructor therefore cannot use any of these
            // services, while the lifecycle methods can.
            get => _clientSettingsService;
            set
            {
                if (Equals(_clientSettingsService, value))
                {
                    return;
                }

                _clientSettingsService = value;
                OnPropertyChanged(nameof(ClientSettingsService));
            }
        }

        /// <summary>
        /// Gets or sets the StatusBarService
        /// </summary>
        [Inject]
        private IStatusBarService StatusBarService
        {
            get => _statusBarService;
            set
            {
                if (Equals(_statusBarService, value))
                {
                    return;
                }

                _statusBarService = value;
                OnPropertyChanged(nameof(StatusBarService));
            }
        }

        /// <summary>
        /// Gets or sets the JsRuntime
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime
        {
            get => _jsRuntime;
            set
            {
                if (Equals(_jsRuntime, value))
                {
                    return;
                }

                _jsRuntime = value;
                OnPropertyChanged(nameof(JsRuntime));
            }
        }

        /// <summary>
        /// Gets or sets the StorageService
        /// </summary>
        [Inject]
        private IStorageService StorageService
        {
            get => _storageService;
            set
            {
                if (Equals(_storageService, value))
                {
                    return;
                }

                _storageService = value;
                OnPropertyChanged(nameof(StorageService));
            }
        }

        /// <summary>
        /// Gets or sets the DependencyService
        /// </summary>
        [Inject]
        private IQualavoDependencyService DependencyService
        {
            get => _dependencyService;
            set
            {
                if (Equals(_dependencyService, value))
                {
                    return;
                }

                _dependencyService = value;
                OnPropertyChanged(nameof(DependencyService));
            }
        }

        /// <summary>
        /// Gets or sets the GeolocationService
        /// </summary>
        [Inject]
        private IGeolocationService GeolocationService
        {
            get => _geolocationService;
            set
            {
                if (Equals(_geolocationService, value))
                {
                    return;
                }

                _geolocationService = value;
                OnPropertyChanged(nameof(GeolocationService));
            }
        }

        /// <summary>
        /// Gets or sets the DialogService
        /// </summary>
        [Inject]
        private IDialogService DialogService
        {
            get => _dialogService;
            set
            {
                if (Equals(_dialogService, value))
                {
                    return;
                }

                _dialogService = value;
                OnPropertyChanged(nameof(DialogService));
            }
        }

        /// <summary>
        /// Gets or sets the PermissionCheck
        /// </summary>
        [Inject]
        private IPermissionsService PermissionCheck
        {
            get => _permissionCheck;
            set
            {
                if (Equals(_permissionCheck, value))
                {
                    return;
                }

                _permissionCheck = value;
                OnPropertyChanged(nameof(PermissionCheck));
            }
        }

        /// <summary>
        /// Gets or sets the Logger
        /// </summary>
        [Inject]
        private ILogger<Login> Logger
        {
            get => _logger;
            set
            {
                if (Equals(_logger, value))
                {
                    return;
                }

                _logger = value;
                OnPropertyChanged(nameof(Logger));
            }
        }

        /// <summary>
        /// Gets or sets the AuthenticationService
        /// </summary>
        [Inject]
        private IAuthenticationService AuthenticationService
        {
            get => _authenticationService;
            set
            {
                if (Equals(_authenticationService, value))
                {
                    return;
                }

                _authenticationService = value;
                OnPropertyChanged(nameof(AuthenticationService));
            }
        }
    }
}
