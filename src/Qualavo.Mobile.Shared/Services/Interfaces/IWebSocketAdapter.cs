/*
 * Exposes connection state and lets callers connect to a URI, receive into a caller buffer, close
 * with a call-site label and description, and reset.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    /// <summary>
    /// Adapter around ClientWebSocket to provide a more generic interface
    /// </summary>
    public interface IWebSocketAdapter
    {
        WebSocketState State { get; }
        Task ConnectAsync(Uri uri, CancellationToken cancellationToken);
        Task CloseAsync(string callLocation, string statusDescription);
        /// <summary>
        /// Fills the given buffer segment; the result reports the byte count, message type and
        /// end-of-message flag.
        /// </summary>
        Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken);
        void Reset();
    }
}
