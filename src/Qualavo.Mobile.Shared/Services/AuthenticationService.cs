/*
 * Logs a guard in with a PIN against the mobile API, keeps the resulting session in storage and
 * marks the app state as logged in; LogOut clears it again. Login sends the PIN, location,
 * provisioning code and optional schedule or takeover choice. It reads the verification result
 * from the access token's first part, or from the error text, and maps it to a LoginResult.
 * RefreshLogin replays Login from the stored customer key, PIN, code and choices, reading stored
 * zeros as no choice. IsAuthenticated checks only the stored token and its expiry.
 */
using System.Text;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using VerificationStatus = Qualavo.Mobile.Api.Contract.IvrWeb.VerifyPinAuthenticationResponse.VerificationStatus;

namespace Qualavo.Mobile.Shared.Services;

public class AuthenticationService : IAuthenticationService
{
    private readonly IQualavoDependencyService _dependencyService;
    private readonly IStorageService _storageService;
    private readonly ApplicationStateService _appStateService;
    private readonly IMapper _mapper;
    private readonly ILogger<AuthenticationService> _logger;

    public AuthenticationService(IQualavoDependencyService qualavoDependencyService, IStorageService storageService,
        ApplicationStateService appStateService, IMapper mapper, ILogger<AuthenticationService> logger)
    {
        _dependencyService = qualavoDependencyService;
        _storageService = storageService;
        _appStateService = appStateService;
        _mapper = mapper;
        _logger = logger;
    }

    public bool IsAuthenticated()
    {
        // Requires both a non-blank stored token and an expiry still in the future; the server is
        // not contacted.
        return !string.IsNullOrWhiteSpace(_storageService.GetAuthToken()) && _storageService.GetExpirationDate() > DateTime.UtcNow;
    }

    public async Task<LoginResult> Login(string customerKey, string pin, double longitude, double latitude, string companyDomain,
        int? employeeScheduleId, int? takeoverId, string takeoverPin)
    {
        var client = _dependencyService.Get<IQualavoMobileClient>() ?? throw new LoginException("Invalid Provisioning Code");

        // The 5th character of the provisioning code (the letter after its dash): 'S' takes a position (subcontractor) PIN, any other an employee PIN.
        var isPositionPin = companyDomain?.Length > 4 && char.ToUpperInvariant(companyDomain[4]) == 'S';

        // A missing schedule is sent as 0. The takeover flag and PIN are set only for a non-empty
        // takeover PIN, so RefreshLogin, which passes null, never asks for a takeover.
        var authToken = await client.AuthorizeAsync(new VerifyPinAuthenticationRequest
        {
            Latitude = latitude,
            Longitude = longitude,
            Domain = companyDomain,
            CustomerKey = customerKey,
            Pin = pin,
            PinType = isPositionPin ? PinType.Subcontractor : PinType.Employee,
            EmployeeScheduleId = employeeScheduleId ?? 0,
            IsPossibleTakeover = !string.IsNullOrEmpty(takeoverPin),
            TakeoverPin = string.IsNullOrEmpty(takeoverPin) ? null : takeoverPin,
            TakeoverId = takeoverId
        });

        // On success the token's first part carries the verification; otherwise the error does.
        var response = JsonConvert.DeserializeObject<VerifyPinAuthenticationResponse>(string.IsNullOrWhiteSpace(authToken?.AccessToken)
            ? authToken?.Error ?? string.Empty
            : Encoding.UTF8.GetString(FromBase64Url(authToken.AccessToken.Split('.')[0])))
            ?? throw new LoginException("Unable to log in.");

        // Getting here needs a parsed reply: a blank token with no error text deserializes from an
        // empty string to null and has already thrown LoginException. Only Success stores a
        // session; every other status leaves storage untouched.
        if (response.Status == VerificationStatus.Success)
        {
            _storageService.SetAuthToken(authToken.AccessToken);
            // The token's own expiry wins; without it the session lasts ExpirationMinutes from
            // now, so 480 gives eight hours.
            _storageService.SetExpirationDate(authToken.ExpiresAtUtc ?? DateTime.UtcNow.AddMinutes(response.ExpirationMinutes));
            // Only a reply that carries an employee id is stored as an employee login.
            _storageService.SetIsEmployee(response.EmployeeId.HasValue);
            _storageService.SetGuardPin(pin);
            // Prefers the schedule the server picked, then the one asked for, else 0, which
            // RefreshLogin later reads as none.
            _storageService.SetEmployeeScheduleId(response.EmployeeScheduleId ?? employeeScheduleId ?? 0);
            _storageService.SetTakeoverId(takeoverId ?? 0);
            _storageService.SetCompanyDomain(companyDomain);
            _storageService.SetCustomerKey(customerKey);
            _appStateService.IsLoggedIn = true;
        }

        return new LoginResult
        {
            Status = response.Status switch
            {
                VerificationStatus.Success => LoginResultEnum.Success,
                VerificationStatus.MultipleEmployeeSchedules => LoginResultEnum.MultipleSchedules,
                VerificationStatus.GpsOutOfBounds or VerificationStatus.TakeoverGpsOutOfBounds => LoginResultEnum.GpsOutOfBounds,
                VerificationStatus.EmployeeTakeoverPossible => LoginResultEnum.InvalidPinTakeoverPossible,
                VerificationStatus.TakeoverSelect => LoginResultEnum.TakeoverSelect,
                VerificationStatus.TakeoverFailed or VerificationStatus.TakeoverInvalidPin => LoginResultEnum.InvalidPinTakeoverFailed,
                VerificationStatus.TakeoverNoLongerPossible or VerificationStatus.TakeoverNoActiveSchedule => LoginResultEnum.InvalidPinTakeoverNoLongerPossible,
                _ => LoginResultEnum.InvalidPin
            },
            EmployeeSchedules = _mapper.Map<List<EmployeeSchedule>>(response.EmployeeScheduleItemList),
            TakeoverSchedules = _mapper.Map<List<TakeoverSchedule>>(response.TakeoverOptions),
            Gps = _mapper.Map<GpsInfo>(response.Destination)
        };
    }

    public void LogOut()
    {
        // Clears the session, the PIN and the choices but keeps the customer key and company
        // domain.
        _storageService.SetAuthToken(null);
        _storageService.SetExpirationDate(null);
        _storageService.SetIsEmployee(false);
        _storageService.SetGuardPin(null);
        _storageService.SetEmployeeScheduleId(0);
        _storageService.SetTakeoverId(0);
        _storageService.ClearPinInfo();
        _storageService.PinInfoResponseCache = null;
        _appStateService.IsLoggedIn = false;
    }

    public async Task<bool> RefreshLogin(double latitude, double longitude)
    {
        try
        {
            // Login stores 0 for no schedule or no takeover, so 0 is turned back into null here.
            var employeeScheduleId = _storageService.GetEmployeeScheduleId();
            var takeoverId = _storageService.GetTakeoverId();
            // Longitude comes before latitude in Login's parameter list, the reverse of this
            // method's order.
            var result = await Login(_storageService.GetCustomerKey(), _storageService.GetGuardPin(), longitude, latitude,
                _storageService.GetCompanyDomain(), employeeScheduleId == 0 ? null : employeeScheduleId,
                takeoverId == 0 ? null : takeoverId, null);

            // Any status other than Success counts as a failed refresh, including one that asks
            // the guard to pick a schedule.
            return result.Status == LoginResultEnum.Success;
        }
        catch (Exception e)
        {
            // Exceptions such as LoginException or a network failure are logged and reported as
            // false instead of being rethrown.
            _logger.LogAdaptive(e, "Error refreshing login.");
            return false;
        }
    }

    private static byte[] FromBase64Url(string value)
    {
        // Maps base64url back to base64 and pads the length to a multiple of four: a 6-character
        // part gets (4 - 6 % 4) % 4 = 2 '=' signs, and an 8-character part gets none.
        var base64 = value.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
    }
}
