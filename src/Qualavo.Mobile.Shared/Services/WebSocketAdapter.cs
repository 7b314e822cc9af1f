/*
 * Wraps one ClientWebSocket behind an interface, creating it lazily on first use of State,
 * ConnectAsync or ReceiveAsync. Reset disposes any created socket and installs a fresh lazy
 * factory, since a ClientWebSocket cannot connect again once used. CloseAsync closes only a socket
 * that exists and is in a closable state, logging failures instead of throwing them.
 */
using System.Net.WebSockets;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.Services
{
    public class WebSocketAdapter : IWebSocketAdapter
    {
        private Lazy<ClientWebSocket> _webSocket;
        private readonly ILogger<WebSocketAdapter> _logger;

        public WebSocketAdapter(ILogger<WebSocketAdapter> logger)
        {
            _webSocket = new Lazy<ClientWebSocket>(() => new ClientWebSocket());
            _logger = logger;
        }

        public WebSocketState State => _webSocket.Value.State;

        /// <summary>
        /// A socket never created is not built just to be disposed; the next access creates a new
        /// one.
        /// </summary>
        public void Reset()
        {
            if (_webSocket.IsValueCreated)
            {
                _webSocket.Value.Dispose();
            }
            _webSocket = new(() => new ClientWebSocket());
        }

        public async Task CloseAsync(string callLocation, string statusDescription)
        {
            try
            {
                // Checking IsValueCreated first keeps reading State from creating a socket only to
                // close it.
                if (_webSocket.IsValueCreated)
                {
                    // These are the states where a close handshake can still be sent or completed;
                    // other states are skipped.
                    if(State == WebSocketState.Open || State == WebSocketState.CloseSent || State == WebSocketState.CloseReceived)
                    {
                        _logger.LogDebug("Closing socket at {callLocation}", callLocation);
                        await _webSocket.Value.CloseAsync(WebSocketCloseStatus.NormalClosure, statusDescription,
                            CancellationToken.None);
                    }
                }
            }
            catch(WebSocketException wsException)
            {
                if (wsException.WebSocketErrorCode != WebSocketError.InvalidState)
                {
                    // invalid state exception is ignored because it means the socket is already closed.
                    _logger.LogWarning(wsException, "Failed to close Socket on {callLocation}.", callLocation);
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Failed to close Socket on {callLocation}", callLocation);
            }
        }

        /// <summary>
        /// ClientWebSocket throws when connecting an instance that was already connected or closed;
        /// Reset supplies a new one.
        /// </summary>
        public Task ConnectAsync(Uri uri, CancellationToken cancellationToken)
        {
            return _webSocket.Value.ConnectAsync(uri, cancellationToken);
        }

        public Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
        {
            return _webSocket.Value.ReceiveAsync(buffer, cancellationToken);
        }
    }
}
