/*
 * Wraps the mobile API clients behind one service for a guard's shift: clock-in, clock-out and
 * status punches, incident and supervisor-visit submission with S3 file uploads, incident
 * categories and templates, PIN info, broadcasts and post orders. Each request builds a fresh
 * AuthToken from the token in the storage service and reads session values such as guard PIN,
 * schedule id, client location and work order token from the same place. Connectivity checks
 * choose between live calls and stored data in some methods. Network failures are logged and
 * turned into null results or error messages, except for clocking and post orders, which throw.
 * The API clients are resolved once in InitializeApiClients, and the network methods depend on
 * that having succeeded.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Client.Helpers;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Contract.GpsPunch;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using AutoMapper;
using Newtonsoft.Json;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.Services;

public class GuardInfoService : IGuardInfoService
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IS3FileUploader _s3FileUploader;
    private readonly IMapper _mapper;
    private readonly IStorageService _storageService;
    private readonly ILogger _logger;
    private readonly IQualavoDependencyService _dependencyService;
    private readonly IConnectivityService _connectivityService;

    /// <summary>
    /// Set only when InitializeApiClients resolves a base client; SaveIncident calls it directly
    /// for S3 upload slots.
    /// </summary>
    private IQualavoMobileClient? _client;
    /// <summary>
    /// These four clients all wrap the same base client and stay unassigned if resolution fails.
    /// </summary>
    private IQualavoMobileIvrWebClient _qualavoMobileIvrWebClient;
    private IQualavoMobileGpsPunchClient _qualavoMobileGpsPunchClient;
    private IQualavoMobileIncidentClient _qualavoMobileIncidentClient;
    private IQualavoMobileTemplateClient _qualavoMobileTemplateClient;

    public GuardInfoService(IMapper mapper, ILogger<GuardInfoService> logger, IStorageService storageService,
        IQualavoDependencyService qualavoDependencyService, IS3FileUploader s3FileUploader,
        IAuthenticationService authenticationService, IConnectivityService connectivityService)
    {
        _dependencyService = qualavoDependencyService;

        _mapper = mapper;
        _logger = logger;
        _storageService = storageService;
        _s3FileUploader = s3FileUploader;
        _authenticationService = authenticationService;
        _connectivityService = connectivityService;

        // Runs last because it reads _dependencyService and logs through _logger, both of which
        // must already be assigned.
        InitializeApiClients();
    }

    /// <summary>
    /// Public so callers can try to resolve the clients again; when resolution returns null, it
    /// logs a warning and leaves any previously assigned clients as they were.
    /// </summary>
    public void InitializeApiClients()
    {
        var qualavoMobileClient = _dependencyService.Get<IQualavoMobileClient>();

        if (qualavoMobileClient is null)
        {
            _logger.LogWarning("GuardInfoService: IQualavoMobileClient did not resolve.");
            return;
        }

        _client = qualavoMobileClient;
        _qualavoMobileIvrWebClient = new QualavoMobileIvrWebClient(qualavoMobileClient);
        _qualavoMobileGpsPunchClient = new QualavoMobileGpsPunchClient(qualavoMobileClient);
        _qualavoMobileIncidentClient = new QualavoMobileIncidentClient(qualavoMobileClient);
        _qualavoMobileTemplateClient = new QualavoMobileTemplateClient(qualavoMobileClient);
    }

    /// <summary>
    /// Raised by GetPinInfoAsync with every mapped result, whether that result came from the cache
    /// or from a fresh fetch.
    /// </summary>
    public EventHandler<PinInfo>? PinInfoChanged { get; set; }

    public Task StatusCheck(LocationInfo locationInfo)
    {
        // A status check goes out as an In punch with IsStatusCheck set, so the server tells it
        // apart from a real clock-in by that flag.
        return ClockInOut(locationInfo, true, true);
    }

    public Task ClockIn(LocationInfo locationInfo)
    {
        return ClockInOut(locationInfo, true);
    }

    public Task ClockOut(LocationInfo locationInfo)
    {
        return ClockInOut(locationInfo, false);
    }

    /// <summary>
    /// Offline calls throw ClockingException at once; no punch is queued for later.
    /// </summary>
    private async Task ClockInOut(LocationInfo locationInfo, bool isClockIn, bool isStatusCheck = false)
    {
        // The label gives status precedence, so a status check logs as "status" even though
        // isClockIn is true.
        _logger.LogInformation("clockInOut {type} attempt.",
            isStatusCheck ? "status" : isClockIn ? "in" : "out");

        if (_connectivityService.IsConnected)
        {
            await HandlePunchAsync(locationInfo, isClockIn, isStatusCheck);
        }
        else
        {
            throw new ClockingException("Offline clocking is not supported yet.");
        }
    }

    /// <summary>
    /// The punch response is discarded, so success means only that the call did not throw. Any
    /// exception is logged and rethrown as a ClockingException with a generic message, and the
    /// original exception is not attached to it.
    /// </summary>
    private async Task HandlePunchAsync(LocationInfo locationInfo, bool isClockIn, bool isStatusCheck)
    {
        try
        {
            await _qualavoMobileGpsPunchClient.MobileSessionPunchAsync(new MobileSessionPunchRequest
            {
                GpsAccuracy = locationInfo.GpsAccuracy,
                Altitude = locationInfo.Altitude,
                ClockType = isClockIn ?
                    MobileSessionPunchRequest.ClockTypeEnum.In : MobileSessionPunchRequest.ClockTypeEnum.Out,
                IsStatusCheck = isStatusCheck,
                Latitude = locationInfo.Latitude,
                Longitude = locationInfo.Longitude,
                WorkOrderPin = _storageService.GetGuardPin(),
                SessionUuid = _storageService.GetSessionUuid() ?? Guid.Empty,
                SourceApplication = SourceApplication.MobileApp
            }, new AuthToken { AccessToken = _storageService.GetAuthToken() });
        }
        catch (Exception e)
        {
            // This label only distinguishes in from out, so a failed status check is logged as
            // "in".
            _logger.LogAdaptive(e, "Error clocking {type}.", isClockIn ? "in" : "out");
            throw new ClockingException("Error clocking in/out.");
        }
    }

    /// <summary>
    /// Online, categories come from the API, and a failed call returns null after logging. Offline,
    /// the categories previously held by the storage service are returned. Categories fetched
    /// online are not written back to storage here.
    /// </summary>
    public async Task<List<IncidentCategoryItem>?> GetGuardCategories()
    {
        List<IncidentCategoryItem>? results = null;

        if (_connectivityService.IsConnected)
        {
            try
            {
                var incidentCategoriesResponse =
                    await _qualavoMobileIncidentClient.GetIncidentCategoriesAsync(
                        new AuthToken { AccessToken = _storageService.GetAuthToken() });

                results = incidentCategoriesResponse?.Categories;
            }
            catch (Exception e)
            {
                _logger.LogAdaptive(e, "Error getting guard categories.");
            }
        }
        else
        {
            results = _storageService.GetGuardCategories();
        }

        return results;
    }

    /// <summary>
    /// Save incident or error. Upload files asynchronously.
    /// </summary>
    public async Task<Dictionary<string, string>> SaveIncident(CreateIncidentRequest request,
        IEnumerable<IncidentFileDto> files)
    {
        // The dictionary is empty on success. General messages use the empty-string key, and field
        // errors use the field names from the API. Each path below adds the empty key at most
        // once, so Add does not throw on duplicates.
        var errorMessages = new Dictionary<string, string>();

        if (!_connectivityService.IsConnected)
        {
            errorMessages.Add("", "No internet connection.");
            return errorMessages;
        }

        // These values come from session storage and overwrite whatever the caller put in the
        // request.
        request.ClientLocationId = _storageService.GetClientLocationId();
        request.WorkOrderToken = _storageService.GetWorkOrderToken()?.ToString();
        // A missing PIN becomes employee id 0, while a non-numeric PIN makes int.Parse throw a
        // FormatException out of this method.
        request.EmployeeId = int.Parse(_storageService.GetGuardPin() ?? "0");

        var scheduleId = _storageService.GetScheduleId();
        // A schedule id of 0 counts as no schedule, so the request keeps the ScheduleId the caller
        // supplied.
        if (scheduleId != 0)
        {
            request.ScheduleId = scheduleId;
        }

        var sw = Stopwatch.StartNew();
        S3UploadResponse? fileUploadResponse = null;
        try
        {
            // Requests one presigned upload slot per file, even when the count is zero. If files
            // is null, Count throws inside this try, the error is logged, and the incident is
            // still created with no files.
            fileUploadResponse = await _client.S3UploadRequestAsync(new S3UploadRequest
                { NumFiles = files.Count() }, new AuthToken { AccessToken = _storageService.GetAuthToken() });
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error uploading files.");
            // A failure to get upload slots aborts the save only when files are attached. A
            // text-only incident continues.
            if (files?.Any() == true)
            {
                errorMessages.Add("", "Unable to upload files.");
                return errorMessages;
            }
        }

        _logger.LogDebug("{callback} took {ms}ms.", "client.S3UploadRequestAsync", sw.ElapsedMilliseconds);

        var requestFiles = new List<CreateIncidentRequest.IncidentFileRequest>();
        if (files?.Any() == true && fileUploadResponse is not null)
        {
            // Each file takes the first remaining slot and then removes it, so files and slots
            // pair up in order. For example, with three files and slots A, B and C, file 1 goes to
            // A, file 2 to B and file 3 to C. Uploads run one after another.
            foreach (var file in files)
            {
                var fileUploadData = fileUploadResponse.First();

                fileUploadResponse.Remove(fileUploadData);

                await _s3FileUploader.UploadObjectAsync(fileUploadData.Url, file.FileContent);

                requestFiles.Add(new CreateIncidentRequest.IncidentFileRequest
                {
                    S3Bucket = fileUploadData.Bucket,
                    Filename = file.Filename,
                    S3Key = fileUploadData.Key
                });
            }
        }

        // Files is always assigned, and is an empty list when nothing was uploaded.
        request.Files = requestFiles;

        sw.Restart();
        CreateIncidentResponse? response = null;
        try
        {
            response = await _qualavoMobileIncidentClient.CreateIncidentAsync(request,
                new AuthToken { AccessToken = _storageService.GetAuthToken() });
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error creating incident.");
        }

        _logger.LogDebug("{callback} took {ms}ms.", "qualavoMobileIncidentClient.CreateIncidentAsync",
            sw.ElapsedMilliseconds);

        // A null response means the call threw or returned nothing. On an unsuccessful response, a
        // non-blank FailureReason takes priority, then per-field errors, then a generic re-login
        // message.
        if (response is null)
        {
            errorMessages.Add("", "Unable to reach incident API");
        }
        else if(!response.Success)
        {
            if (!string.IsNullOrWhiteSpace(response.FailureReason))
            {
                errorMessages.Add("", response.FailureReason);
            }
            else if (response.Errors?.Any() == true)
            {
                foreach (var error in response.Errors)
                {
                    // A field's messages are joined with spaces. For example, "Text" with
                    // "Required" and "Too short" becomes the entry "Text" → "Required Too short".
                    errorMessages.Add(error.Key, string.Join(" ", error.Value));
                }

            }
            else
            {
                // Logs the full request, including the uploaded S3 keys, together with the
                // response, because neither a reason nor field errors explain the failure.
                _logger.LogError("Failed to Save Incident. Request: {request}. Response: {response}",
                    JsonConvert.SerializeObject(request),
                    JsonConvert.SerializeObject(response));

                errorMessages.Add("", "Please log out and log back in.");
            }
        }

        return errorMessages;
    }

    /// <summary>
    /// Returns null on success and a message on failure. There is no connectivity check, so an
    /// offline attempt comes back as the unreachable message once the client call throws.
    /// </summary>
    public async Task<string> SaveManagerVisit(ManagerVisit managerVisit)
    {
        string? errorMessage = null;

        var scheduleId = _storageService.GetScheduleId();

        // The visit answers are flattened into one labelled text block with CRLF line breaks. A
        // schedule id of 0 is sent as null.
        var request = new CreateSupervisorVisitRequest
        {
            CallbackNumber = managerVisit.CallbackPhoneNumber,
            Name = managerVisit.SupervisorName,
            ClientLocationId = _storageService.GetClientLocationId(),
            WorkOrderToken = _storageService.GetWorkOrderToken()?.ToString(),
            Text =
                $"Manager's Name: {managerVisit.StoreManagerName}\r\n" +
                $"Issues Discussed with Manager: {managerVisit.IssuesDiscussed}\r\n" +
                $"Officer's Appearance: {managerVisit.OfficerAppearance}\r\n" +
                $"Officer's Knowledge of Post Orders:" +
                $" {managerVisit.OfficerPoKnowledge}\r\n" +
                $"Officer's Knowledge of Reporting an Incident: {managerVisit.OfficerReportingKnowledge}\r\n" +
                $"Supervisor Visit Summary: {managerVisit.Summary}",
            ScheduleId = scheduleId == 0 ? null : scheduleId
        };

        var sw = Stopwatch.StartNew();
        CreateSupervisorVisitResponse? response = null;
        try
        {
            response =
                await _qualavoMobileIncidentClient.CreateSupervisorVisitAsync(request,
                    new AuthToken { AccessToken = _storageService.GetAuthToken() });
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error saving Manager Visit.");
        }

        _logger.LogDebug("{callback} took {ms}ms.", "qualavoMobileIncidentClient.CreateSupervisorVisitAsync",
            sw.ElapsedMilliseconds);

        if (response is null)
        {
            errorMessage = "Unable to reach Supervisor Visit API";
        }
        else if (!response.Success)
        {
            // Unlike SaveIncident, any non-null FailureReason wins here, even an empty one. Field
            // errors are formatted as "key: values" and joined with semicolons. For example, Name
            // ["Required"] and Text ["Too long", "Invalid"] give "Name: Required; Text: Too long,
            // Invalid".
            errorMessage = response.FailureReason ??
                           (response.Errors?.Count > 0
                               ? string.Join("; ", response.Errors.Select(e => e.Key + ": " + string.Join(", ", e.Value)))
                               : "Unknown error creating Supervisor Visit.");
        }

        return errorMessage;
    }

    /// <summary>
    /// A stored template always wins, so the API is called only when no template is stored and the
    /// device is online. Offline with nothing stored returns null. A fetched template is not saved
    /// here, and a failed fetch returns null.
    /// </summary>
    public async Task<GetIncidentTemplateResponse?> GetIncidentTemplate(int clientId)
    {
        var response = _storageService.GetIncidentTemplateAsync(clientId);

        if (response is not null || !_connectivityService.IsConnected)
        {
            return response;
        }

        try
        {
            response =
                await _qualavoMobileTemplateClient.GetIncidentTemplateAsync(new GetIncidentTemplateRequest
                {
                    ClientId = clientId,
                    EmployeeName = _storageService.GetEmployeeName()
                }, new AuthToken { AccessToken = _storageService.GetAuthToken() });
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error getting incident template.");
        }

        return response;
    }

    /// <summary>
    /// Cached PIN info is reused only while its schedule id matches the stored schedule id. For
    /// example, a cached schedule 12 against a stored 12 returns the cache, while a stored 15
    /// triggers a fetch. forceReload skips the comparison by starting from null.
    /// </summary>
    private async Task<GetPinInfoResponse?> GetPinInfoResponseAsync(bool forceReload = false)
    {
        GetPinInfoResponse? response = forceReload ? null : _storageService.PinInfoResponseCache;
        
        if (response?.Schedule?.Id == _storageService.GetScheduleId())
        {
            // PIN info cache is current. No need to reload.

            return response;
        }

        var sw = Stopwatch.StartNew();
        try
        {
            response = await _qualavoMobileIvrWebClient.GetPinInfoAsync(
                new AuthToken { AccessToken = _storageService.GetAuthToken() });
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error getting PinInfo.");
        }

        _logger.LogDebug("{callback} took {ms}ms.", "qualavoMobileIvrWebClient.GetPinInfoAsync",
            sw.ElapsedMilliseconds);

        // A failed fetch leaves the previous cache in place, so even a forced reload can return
        // stale data, or null if nothing was ever cached.
        _storageService.PinInfoResponseCache = response ?? _storageService.PinInfoResponseCache;

        return _storageService.PinInfoResponseCache;
    }

    public async Task<PinInfo> GetPinInfoAsync(bool forceReload = false)
    {
        var response = await GetPinInfoResponseAsync(forceReload);

        // Maps whatever the cache step produced and raises PinInfoChanged on every call, including
        // calls answered from the cache.
        var pinInfo = _mapper.Map<PinInfo>(response);
        PinInfoChanged?.Invoke(this, pinInfo);

        return pinInfo;
    }

    /// <summary>
    /// There is no connectivity check. A failed call yields (null, null), and API-reported errors
    /// are only logged, so any broadcasts in the same response are still returned.
    /// </summary>
    public async Task<(IEnumerable<GetBroadcastMessagesForMobileResponse.AudioBroadcastForMobile>? audioBroadcasts,
            IEnumerable<GetBroadcastMessagesForMobileResponse.VideoBroadcastForMobile>? videoBroadcasts)>
        GetIncidentBroadcasts()
    {
        var sw = Stopwatch.StartNew();
        GetBroadcastMessagesForMobileResponse? response = null;
        try
        {
            response = await _qualavoMobileIvrWebClient.GetBroadcastMessagesForMobileAsync(
                new AuthToken { AccessToken = _storageService.GetAuthToken() },
                new GetBroadcastMessagesForMobileRequest { BroadcastTarget = BroadcastTarget.IncidentReports });
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Error getting incident broadcasts.");
        }

        _logger.LogDebug("{callback} took {ms}ms.", "qualavoMobileIvrWebClient.GetBroadcastMessagesForMobileAsync",
            sw.ElapsedMilliseconds);

        if (response?.Errors?.Count > 0)
        {
            _logger.LogInformation("GetIncidentBroadcasts - Mobile.Api returned errors. {errors}",
                response.Errors);
        }

        return (response?.AudioBroadcasts, response?.VideoBroadcasts);
    }

    /// <summary>
    /// Calls the Mobile.Api endpoint for fetching post orders. Returns a tuple containing
    /// the guard's site instructions and a list of post orders.
    /// </summary>
    /// <returns>
    /// A Task that returns a tuple containing:
    /// - A string representing the sites instructions.
    /// - A list of strings representing the post orders.
    /// </returns>
    public async Task<(string? siteInstructions, List<string> postOrders)> GetPostOrdersAsync(int workOrderId)
    {
        var sw = Stopwatch.StartNew();
        GetPostOrdersResponse? response = null;
        try
        {
            response = await _qualavoMobileIvrWebClient.GetPostOrdersAsync(
                new AuthToken { AccessToken = _storageService.GetAuthToken() },
                new GetPostOrdersRequest { WorkOrderId = workOrderId });
        }
        catch (Exception e)
        {
            // Only logs here; the null check below turns the failure into an exception for the
            // caller.
            _logger.LogAdaptive(e,
                "{callback} too {ms}ms. Error getting post orders.", "qualavoMobileIvrWebClient.GetPostOrdersAsync",
                sw.ElapsedMilliseconds);
        }

        _logger.LogDebug("{callback} took {ms}ms.", "qualavoMobileIvrWebClient.GetPostOrdersAsync",
            sw.ElapsedMilliseconds);

        // Unlike the other fetches, this method throws a plain Exception both when no response
        // arrives and when the API reports errors, so callers must catch it.
        if (response is null)
        {
            throw new Exception("qualavoMobileIvrWebClient.GetPostOrdersAsync did not return a valid response.");
        }

        if (response.Errors?.Count > 0)
        {
            _logger.LogError("GetPostOrdersAsync - Mobile.Api returned errors. {errors}", response.Errors);
            throw new Exception("qualavoMobileIvrWebClient.GetPostOrdersAsync returned errors.");
        }

        var siteInstructions = response.SiteInstructions;
        // Each item uses its MobileKeyText unless that text is blank, and falls back to KeyText
        // otherwise. For example, MobileKeyText " " with KeyText "Lock gate" yields "Lock gate".
        // Missing Items produce an empty list rather than null.
        var postOrders =
            response.Items?.Select(postOrder => string.IsNullOrWhiteSpace(postOrder.MobileKeyText)
                ? postOrder.KeyText
                : postOrder.MobileKeyText).ToList() ?? new List<string>();

        return (siteInstructions, postOrders);
    }

    /// <summary>
    /// The draft methods pass straight through to the storage service and never touch the network
    /// or the connectivity check.
    /// </summary>
    public void SaveIncidentDraft(IncidentDraft incidentDraft)
    {
        _storageService.SaveIncidentDraft(incidentDraft);
    }

    public IncidentDraft GetIncidentDraft()
    {
        return _storageService.GetIncidentDraft();
    }

    public void SaveManagerVisitDraft(ManagerVisit managerVisit)
    {
        _storageService.SaveManagerVisitDraft(managerVisit);
    }

    public ManagerVisit? GetManagerVisitDraft()
    {
        return _storageService.GetManagerVisitDraft();
    }
}
