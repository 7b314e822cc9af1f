/*
 * Reports training video sessions and their progress to the server through a training video client
 * built around the resolved mobile API client. That client is created once in the constructor; if
 * the mobile client did not resolve, every later call is skipped. Each request first checks for
 * the client and for connectivity, sends with the stored auth token, times the call and logs the
 * elapsed milliseconds. Failures are logged and swallowed, so callers only ever see null or a
 * normal completion.
 */
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Contract.TrainingVideo;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Extensions;

namespace Qualavo.Mobile.Shared.Services.Training;

public class GuardTrainingVideoService : IGuardTrainingVideoService
{
    private readonly IQualavoDependencyService _dependencyService;
    private readonly IStorageService _storageService;
    private readonly IConnectivityService _connectivityService;
    private readonly ILogger<GuardTrainingVideoService> _logger;
    /// <summary>
    /// Stays null if IQualavoMobileClient did not resolve during construction; nothing resolves it
    /// again later.
    /// </summary>
    private IQualavoMobileTrainingVideoClient _qualavoMobileTrainingVideoClient;

    /// <summary>
    /// Used as the {callback} value in the timing log lines.
    /// </summary>
    private const string CreateVideoPath = $"qualavoMobileTrainingVideoClient.{nameof(IQualavoMobileTrainingVideoClient.CreateTrainingVideoSession)}";
    private const string UpdateVideoPath = $"qualavoMobileTrainingVideoClient.{nameof(IQualavoMobileTrainingVideoClient.UpdateTrainingVideoStatistics)}";

    public GuardTrainingVideoService(
        IQualavoDependencyService dependencyService,
        IStorageService storageService,
        IConnectivityService connectivityService,
        ILogger<GuardTrainingVideoService> logger)
    {
        _dependencyService = dependencyService;
        _storageService = storageService;
        _connectivityService = connectivityService;
        _logger = logger;

        InitializeApiClients();
    }

    private void InitializeApiClients()
    {
        var client = _dependencyService.Get<IQualavoMobileClient>();
        if (client == null)
        {
            _logger.LogWarning($"{nameof(GuardTrainingVideoService)}: {nameof(IQualavoMobileClient)} did not resolve.");
            return;
        }
        
        _qualavoMobileTrainingVideoClient = new QualavoMobileTrainingVideoClient(client);
    }
    
    /// <summary>
    /// Returns the locally generated session uuid only after the server call succeeds; returns null
    /// when offline, when no client exists, or when the call throws.
    /// </summary>
    public async Task<Guid?> CreateTrainingVideoSessionAsync(string workOrderPin, string videoTitle)
    {
        if (!ShouldSendRequest())
            return null;

        var request = new CreateTrainingVideoSessionRequest
        {
            Uuid = Guid.NewGuid(),
            IvrCallId = null,
            Pin = workOrderPin,
            VideoTitle = videoTitle
        };

        var sw = Stopwatch.StartNew();
        
        try
        {
            await _qualavoMobileTrainingVideoClient.CreateTrainingVideoSession(request, new AuthToken { AccessToken = _storageService.GetAuthToken() });
            
            LogResult(CreateVideoPath, sw.ElapsedMilliseconds);

            // The session id is the Uuid generated for the request, not a value read from the
            // server's reply.
            return request.Uuid;
        }
        catch (Exception ex)
        {
            LogResult(CreateVideoPath, sw.ElapsedMilliseconds, ex, "Failed to create training video session.");
        }

        return null;
    }

    /// <summary>
    /// A skipped send and a failed send look the same to the caller, since neither returns anything
    /// nor throws.
    /// </summary>
    public async Task UpdateVideoProgressAsync(Guid trainingSessionUuid, int percentageComplete)
    {
        if (!ShouldSendRequest())
            return;
        
        var request = new UpdateTrainingVideoStatisticsRequest
        {
            Uuid = trainingSessionUuid,
            PercentageComplete = percentageComplete,
        };

        var sw = Stopwatch.StartNew();
        
        try
        {
            await _qualavoMobileTrainingVideoClient.UpdateTrainingVideoStatistics(request, new AuthToken { AccessToken = _storageService.GetAuthToken() });
            
            LogResult(UpdateVideoPath, sw.ElapsedMilliseconds);
        }
        catch (Exception ex)
        {
            LogResult(UpdateVideoPath, sw.ElapsedMilliseconds, ex, "Failed to update video progress.");
        }
    }
    
    /// <summary>
    /// Success and failure share one message template; on success ex and exMessage are null.
    /// </summary>
    private void LogResult(string callback, long elapsedMillis, Exception ex = null, string exMessage = null) =>
        _logger.LogAdaptive(ex,
            "{callback} took {ms}ms. {exMessage}",
            callback, elapsedMillis, exMessage);

    /// <summary>
    /// Checked in order: a missing client first, logged at debug level, then connectivity, which
    /// returns false without logging.
    /// </summary>
    private bool ShouldSendRequest()
    {
        if (_qualavoMobileTrainingVideoClient is null)
        {
            _logger.LogDebug($"{nameof(GuardTrainingVideoService)}: {nameof(_qualavoMobileTrainingVideoClient)} is null.");
            return false;
        }

        if (!_connectivityService.IsConnected)
            return false;

        return true;
    }
}
