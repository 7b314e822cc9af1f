/*
 * Tracks the current schedule over a websocket and exposes its status and a clocking state. The
 * storage service's schedule UUID callback drives a semaphore-guarded close and reopen of a client
 * filtered to that schedule. For that schedule, and only while logged in, punch create or delete
 * messages mark the pending clock action as succeeded. Status change messages are parsed into
 * ScheduleStatus, and each path raises its own event. Setting ClockingStatus to Clocking starts a
 * 30-second timer that raises ForceReload if the timer elapses first.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.ComponentModel;
using System.Net.WebSockets;
using Websocket.Client;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace Qualavo.Mobile.Shared.Services
{
    public class ScheduleStatusMonitor : IScheduleStatusMonitor
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ILogger _logger;
        private readonly IQualavoDependencyService _qualavoDependencyService;
        private readonly IStorageService _storageService;
        private readonly Func<Uri, IWebsocketClient> _websocketFactory;
        private readonly IQualavoMobileSettingsProvider _mobileSettingsProvider;
        /// <summary>
        /// Cleared on every schedule UUID notification by writing the field directly, so
        /// ScheduleStatusChanged is not raised for the reset.
        /// </summary>
        private ScheduleStatusType? _scheduleStatus;
        private System.Timers.Timer? _clockingTimeoutTimer;
        /// <summary>
        /// How long a Clocking state may last before ForceReload fires.
        /// </summary>
        private readonly TimeSpan _clockingTimeoutSpan = TimeSpan.FromSeconds(30); 

        /// <summary>
        /// The setter raises ScheduleStatusChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public ScheduleStatusType? ScheduleStatus { get => _scheduleStatus; 
            set
            {
                _scheduleStatus = value;
                OnScheduleStatusChanged();
            }
        }

        /// <summary>
        /// Types of schedule status websocket events that we should take action on.
        /// </summary>
        private static readonly IReadOnlySet<string> ScheduleStatusEventTypesToProcess = new HashSet<string>
        {
            "ScheduleStatusChangeEvent"
        };

        /// <summary>
        /// Types of punch websocket events that we should take action on.
        /// </summary>
        private static readonly IReadOnlySet<string> PunchEventTypesToProcess = new HashSet<string>
        {
            "PunchCreateEvent",
            "PunchDeleteEvent"
        };

        /// <summary>
        /// Emitted when ScheduleStatus has changed
        /// </summary>
        public event EventHandler? ScheduleStatusChanged;

        /// <summary>
        /// What ClockingStatus is provided for the current schedule
        /// </summary>
        private ClockingStatusEnum _clockStatus;
        public ClockingStatusEnum ClockingStatus
        {
            get
            {
                return _clockStatus;
            }
            set
            {
                // Only real changes act. Success raises ClockingStatusChanged, then immediately
                // resets the field to Init and closes the timer, so the getter never reports
                // Success after the setter returns. A later Success therefore raises again.
                if(_clockStatus != value)
                {
                    _clockStatus = value;
                    if(value == ClockingStatusEnum.Success)
                    {
                        OnClockingStatusChanged(nameof(ClockingStatus));
                        _clockStatus = ClockingStatusEnum.Init; 
                        _clockingTimeoutTimer?.Close(); 
                    }
                    else if(value == ClockingStatusEnum.Clocking)
                    {
                        // Entering Clocking creates and starts a fresh timeout timer; a repeated
                        // Clocking is skipped by the equality check above.
                        _clockingTimeoutTimer = new System.Timers.Timer(_clockingTimeoutSpan.TotalMilliseconds);
                        _clockingTimeoutTimer.Elapsed += OnClockingTimeoutTimer;
                        _clockingTimeoutTimer.Start();
                        
                    }
                    else
                    {
                        // Any other state cancels a pending clocking timeout.
                        _clockingTimeoutTimer?.Close(); 
                    }

                    
                }
            }
        }
        public event PropertyChangedEventHandler? ClockingStatusChanged;

        public event PropertyChangedEventHandler? ForceReload;

        protected virtual void OnClockingStatusChanged(string name)
        {
            ClockingStatusChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected virtual void OnScheduleStatusChanged()
        {
            ScheduleStatusChanged?.Invoke(this, new EventArgs());
        }
#pragma warning disable S3318 // Solution as intended but causing an unused async warning
        private void OnClockingTimeoutTimer(Object source, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            // Elapsed runs on a thread-pool thread, so ForceReload handlers do too. Stopping after
            // the first elapse makes it fire once, and ClockingStatus stays Clocking.
            ForceReload?.Invoke(this, new PropertyChangedEventArgs(nameof(OnClockingTimeoutTimer))); 
            _clockingTimeoutTimer?.Stop(); 
        }
#pragma warning restore S3318

        /// <summary>
        /// Last schedule UUID seen from storage; null means no connection should be open.
        /// </summary>
        private Guid? _scheduleUuid;

        private IWebsocketClient? _client;
        /// <summary>
        /// Makes overlapping schedule changes run their close-then-open steps one after another.
        /// </summary>
        private readonly SemaphoreSlim _websocketLock = new(1, 1);

        public ScheduleStatusMonitor(IAuthenticationService authenticationService, 
            ILogger<ScheduleStatusMonitor> logger,
            IStorageService storageService,
            Func<Uri, IWebsocketClient> websocketFactory,
            IQualavoMobileSettingsProvider mobileSettingsProvider)
        {
            _authenticationService = authenticationService;
            _logger = logger;
            _storageService = storageService;
            _websocketFactory = websocketFactory;
            // Goes through the setter, which does nothing if Init equals the field's current
            // default.
            ClockingStatus = ClockingStatusEnum.Init; 
            _storageService.OnScheduleUuidChange += SetScheduleUuid;
            _mobileSettingsProvider = mobileSettingsProvider;
        }

        private void AuthenticationService_OnLogout()
        {
            this.SetScheduleUuid(null); 
        }

        private async void SetScheduleUuid(Guid? scheduleUuid)
        {
            // Cleared before the duplicate check, so even a repeated UUID resets the status.
            _scheduleStatus = null; 
            if (_scheduleUuid == scheduleUuid)
            {
                return;
            }

            // Set before taking the lock, so messages from the old socket fail the UUID match
            // straight away.
            _scheduleUuid = scheduleUuid;

            await _websocketLock.WaitAsync();
            try
            {
                await DisposeWebSocket();
                await Monitor();
            }
            finally
            {
                _websocketLock.Release();
            }
        }

        /// <summary>
        /// Releases websocket resources.
        /// </summary>
        /// <returns></returns>
        private async Task DisposeWebSocket()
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
                    _logger.LogAdaptive(ex, "PunchStatusMonitor: Error stopping WebSocket.");
                }
                _client.Dispose();
                _client = null;
            }
        }

        private async Task Monitor()
        {
            // A cleared schedule leaves no connection open.
            if (_scheduleUuid == null)
            {
                return;
            }

            var scheduleUuid = _scheduleUuid.Value;
            // The filter is escaped and appended as the eventFilter query parameter, so
            // WebSocketUrl is expected to have no query string of its own.
            string eventFilter = $"scheduleUuid:{scheduleUuid}";

            try
            {
                _logger.LogDebug("ScheduleStatusMonitor {scheduleUuid}: Opening", scheduleUuid);
                var url = _mobileSettingsProvider.GetSettings().WebSocketUrl;
                if (string.IsNullOrEmpty(url))
                {
                    // Caught below, so a missing URL only logs and no client is created.
                    throw new Exception("WebSocketUrl was not found.");
                }
                var webSocketUri = new Uri(url + "?eventFilter=" + Uri.EscapeDataString(eventFilter));

                await DisposeWebSocket();
                _client = _websocketFactory(webSocketUri);
                _client.ReconnectionHappened.Subscribe(info => _logger.LogInformation("Reconnection happened, type {type}, ", info.Type));
                _client.DisconnectionHappened.Subscribe(info => _logger.LogInformation("Disconnection happened, type {type}, ", info.Type));
                _client.MessageReceived.Subscribe(msg => HandleWebsocketMessage(msg));

                await _client.Start();

            }
            catch (Exception ex)
            {
                // Factory, URI and Start failures end here without a retry.
                _logger.LogAdaptive(ex, "Problem with schedule status monitor.");
            }
        }

        /// <summary>
        /// Handles messages from the websocket client.
        /// </summary>
        /// <param name="msg"></param>
#pragma warning disable S3776 // Refactor unless this is the only occurence of a giant method
        private void HandleWebsocketMessage(ResponseMessage msg)
        {
            string? message;
            // New Websocket implementation may send binary data so if binary is available
            if (msg.Binary is { Length: > 0 })
            {
                // Binary frames take priority and are decoded as UTF-8; Text is the fallback.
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

            // After the schedule is cleared, any late message is dropped.
            if (_scheduleUuid == null)
            {
                _logger.LogInformation("Schedule is null, ignoring punch status.");
                return;
            }

            var targetScheduleUuid = _scheduleUuid.Value;
            // This first pass reads only what is needed for routing: the schedule UUID and the
            // event type.
            var result = JsonConvert.DeserializeObject<WebSocketEvent<ScheduleStatusResponse>>(message);
            var isAuthenticated = _authenticationService.IsAuthenticated();

            _logger.LogDebug("ScheduleStatusMonitor {scheduleUuid}: Received message {eventDataString}.", targetScheduleUuid, message);

            // Messages for another schedule or arriving while logged out are ignored.
            if (result != null && isAuthenticated && targetScheduleUuid == result?.Detail?.ScheduleUuid)
            {
                // A punch create or delete for this schedule completes the clock action.
                // ClockingStatusChanged always fires here, because the field never rests at
                // Success.
                if (PunchEventTypesToProcess.Contains(result?.DetailType ?? ""))
                {
                    ClockingStatus = ClockingStatusEnum.Success; 
                    
                    return; 
                }

                // A missing DetailType becomes an empty string and is ignored.
                if (!ScheduleStatusEventTypesToProcess.Contains(result?.DetailType ?? ""))
                {
                    return;
                }



                // Over writing with parsing full parsing type 
                var statusChangeEvent = JsonConvert.DeserializeObject<WebSocketEvent<Qualavo.Events.Schedule.ScheduleStatusChangeEvent>>(message);
                // Matching ignores case, and as with any Enum.TryParse a numeric string also
                // parses; null or unknown names fall through to the error log.
                if(Enum.TryParse<ScheduleStatusType>(statusChangeEvent?.Detail?.ScheduleStatus, true, out var statusType))
                {
                    // Goes through the setter, so ScheduleStatusChanged is raised.
                    ScheduleStatus = statusType;
                }
                else
                {
                    _logger.LogError("Received unknown status type: " + statusChangeEvent?.Detail?.ScheduleStatus);
                }                    


                
            }
        }
#pragma warning restore S3776 // Cognitive Complexity of methods should not be too high
        public void Reconnect()
        {
            // Does nothing when no client is open.
            _client?.Reconnect();
        }
    }
}
