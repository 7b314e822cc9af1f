/*
 * Keeps one websocket open for the current mobile session and turns its punch messages into
 * events. The storage service's session UUID callback drives it. SetSessionUuid, serialized by a
 * semaphore, closes any existing client, and Monitor opens a new one filtered to that session,
 * using WebSocketUrl from the settings provider. Each message is decoded and deserialized, then
 * checked against the current session and login state. It can raise WorkOrderChanged, PunchFailed
 * or both, and Reconnect asks the current client, if any, to reconnect.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Net.WebSockets;
using Websocket.Client;

namespace Qualavo.Mobile.Shared.Services
{
    public class PunchStatusMonitor : IPunchStatusMonitor
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ILogger _logger;
        private readonly IStorageService _storageService;
        private readonly IQualavoMobileSettingsProvider _mobileSettingsProvider;
        /// <summary>
        /// Builds a client for a given URI; called once per Monitor run.
        /// </summary>
        private readonly Func<Uri, IWebsocketClient> _websocketFactory;

        /// <summary>
        /// Emitted when a punch fails.
        /// </summary>
        public event Action<PunchFailure>? PunchFailed;

        /// <summary>
        /// Emitted when a punch succeeds and forces a refresh of work order data.
        /// </summary>
        public event Action<bool>? WorkOrderChanged;

        /// <summary>
        /// Types of punch status websocket events that we should take action on.
        /// </summary>
        private static readonly IReadOnlySet<string> PunchStatusEventTypesToProcess = new HashSet<string>
        {
            "MobileSessionPunchEvent"
        };

        /// <summary>
        /// Last session UUID seen from storage; null means no connection should be open. Message
        /// handling reads it without taking the lock.
        /// </summary>
        private Guid? _sessionUuid;
        private IWebsocketClient? _client;
        /// <summary>
        /// Makes overlapping session changes run their close-then-open steps one after another, so
        /// two openings never interleave.
        /// </summary>
        private readonly SemaphoreSlim _websocketLock = new(1, 1);


        public PunchStatusMonitor(IAuthenticationService authenticationService,
            IStorageService storageService,
            IQualavoMobileSettingsProvider mobileSettingsProvider,
            Func<Uri, IWebsocketClient> websocketFactory,
            ILogger<PunchStatusMonitor> logger)
        {
            // Services
            _authenticationService = authenticationService;
            _logger = logger;
            _storageService = storageService;
            // Nothing connects until storage raises this event; the constructor opens no socket
            // itself.
            _storageService.OnSessionUuidChange += SetSessionUuid;
            _mobileSettingsProvider = mobileSettingsProvider;
            _websocketFactory = websocketFactory;
        }

        /// <summary>
        /// Handles what to do when the session UUID changes.
        /// </summary>
        /// <param name="sessionUuid"></param>
        private async void SetSessionUuid(Guid? sessionUuid)
        {
            // Repeated notifications for the same session are ignored, leaving the current
            // connection untouched.
            if (_sessionUuid == sessionUuid)
            {
                return;
            }

            // Set before taking the lock, so messages still arriving on the old socket fail the
            // UUID match at once. If two changes queue up, both runs read the newest value, and
            // the second run closes the first run's client.
            _sessionUuid = sessionUuid;

            await _websocketLock.WaitAsync();
            try
            {
                await DisposeWebsocket();
                await Monitor();
            }
            finally
            {
                _websocketLock.Release();
            }
        }

        private async Task DisposeWebsocket()
        {
            // A failed Stop is only logged; Dispose and clearing the field still happen.
            if (_client != null)
            {
                try
                {
                    await _client.Stop(WebSocketCloseStatus.NormalClosure, string.Empty);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "PunchStatusMonitor: Error stopping WebSocket.");
                }
                _client.Dispose();
                // Cleared so Reconnect and later disposes skip the released client.
                _client = null;
            }
        }

        private async Task Monitor()
        {
            // A cleared session leaves no connection, since the caller has already disposed the
            // old one.
            if (_sessionUuid == null)
            {
                return;
            }

            var sessionUuid = _sessionUuid.Value;
            // The filter is escaped, so the colon becomes %3A, and appended as the eventFilter
            // query parameter. This expects WebSocketUrl to carry no query string of its own.
            string eventFilter = $"sessionUuid:{sessionUuid}";

            try
            {
                _logger.LogDebug("PunchStatusMonitor {sessionUuid}: Opening", sessionUuid);


                var url = _mobileSettingsProvider.GetSettings().WebSocketUrl;
                if (string.IsNullOrEmpty(url))
                {
                    // Caught below, so a missing URL only logs an error and no client is created.
                    throw new Exception("WebSocketUrl was not found.");
                }
                var webSocketUri = new Uri(url + "?eventFilter=" + Uri.EscapeDataString(eventFilter));

                await DisposeWebsocket();

                _client = _websocketFactory(webSocketUri);
                _client.ReconnectionHappened.Subscribe(info => _logger.LogInformation("Reconnection happened, type {type}, ", info.Type));
                _client.DisconnectionHappened.Subscribe(info => _logger.LogInformation("Disconnection happened, type {type}, ", info.Type));
                // Messages are handled as they arrive, outside the semaphore.
                _client.MessageReceived.Subscribe(msg => HandleWebsocketMessage(msg));
                await _client.Start();
                _logger.LogInformation("PunchStatusMonitor {sessionUuid}: close", sessionUuid);
            }
            catch (Exception ex)
            {
                // Factory, URI and Start failures end here; no retry is scheduled, so another
                // session change or Reconnect is needed.
                _logger.LogError(ex, "PunchStatusMonitor {sessionUuid}: Error", sessionUuid);
            }
        }
        /// <summary>
        /// Handles messages from the websocket client.
        /// </summary>
        /// <param name="msg"></param>
        private void HandleWebsocketMessage(ResponseMessage msg)
        {
            string? message;
            // New Websocket implementation may send binary data so if binary is available
            if (msg.Binary is { Length: > 0 })
            {
                // Binary frames take priority and are decoded as UTF-8; Text is used only when
                // there is no binary payload.
                message = System.Text.Encoding.UTF8.GetString(msg.Binary, 0, msg.Binary.Length);
            }
            else
            {
                // Otherwise fallback to this
                message = msg.Text;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                _logger.LogWarning("Received empty message.");
                return;
            }

            // After the session is cleared, any late message is dropped.
            if (_sessionUuid == null)
            {
                _logger.LogInformation("SessionUuid is null, ignoring punch status.");
                return;
            }

            var result = JsonConvert.DeserializeObject<WebSocketEvent<Qualavo.Events.Punch.MobileSessionPunchEvent>>(message);
            // Copied once so the comparison below uses a single value even if the session changes
            // meanwhile.
            var targetSessionUuid = _sessionUuid.Value;
            var isAuthenticated = _authenticationService.IsAuthenticated();
            _logger.LogDebug("PunchStatusMonitor {sessionUuid}: Received message {eventDataString}.", targetSessionUuid, message);

            // Messages for another session or arriving while logged out are dropped without
            // raising anything.
            if (result?.Detail != null && isAuthenticated && targetSessionUuid == result.Detail.SessionUuid)
            {
                // A missing DetailType becomes an empty string, which is not in the set, so the
                // message is ignored.
                if (!PunchStatusEventTypesToProcess.Contains(result.DetailType ?? ""))
                {
                    return;
                }

                var detail = result.Detail;

                // check to see if the the workorder was updated
                if (detail.WorkOrderHasChanged)
                {
                    // The argument is true only for a Successful result, so a work order change on
                    // a failed punch raises false.
                    WorkOrderChanged?.Invoke(detail.PunchResult == Qualavo.Events.Punch.MobileSessionPunchEvent.PunchResultEnum.Successful);
                }

                // check to see if there was a failure
                if (!string.IsNullOrWhiteSpace(detail.FailureReason))
                {
                    GpsInfo? gpsInfo = null;
                    // pull out the GPS info if it's available
                    if (detail.PunchResult == Qualavo.Events.Punch.MobileSessionPunchEvent.PunchResultEnum.Retryable)
                    {
                        if (detail.ExpectedLatitude.HasValue)
                        {
                            gpsInfo = new GpsInfo
                            {
                                Latitude = detail.ExpectedLatitude,
                                Longitude = detail.ExpectedLongitude,
                                Tolerance = detail.GpsPunchToleranceMeters,
                            };
                        }
                    }

                    string failureReason = detail.FailureReason;
                    // Example: a NonRetryable result, or the exact ordinal text "No matching
                    // schedules found.", appends " Please log in again." and sets
                    // ForceReauthentication.
                    bool requiresLogin = detail.PunchResult == Qualavo.Events.Punch.MobileSessionPunchEvent.PunchResultEnum.NonRetryable
                        || detail.FailureReason.Equals("No matching schedules found.");
                    failureReason += requiresLogin ? " Please log in again." : "";

                    // forward the failure
                    PunchFailed?.Invoke(new PunchFailure
                    {
                        Title = detail.FailureTitle ?? "Error",
                        FailureReason = failureReason,
                        ForceReauthentication = requiresLogin,                       
                        GpsInfo = gpsInfo,
                    });
                }
            }
        }

        public void Reconnect()
        {
            // Does nothing when no client is open.
            _client?.Reconnect();
        }
    }
}
