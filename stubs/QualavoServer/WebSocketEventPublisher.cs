// Stand-in for the Qualavo back end's event bus to websocket bridge: events go to the app's websocket subscribers
// whose ?eventFilter=key:value matches the event, in the envelope {"detailType","source","detail"}.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualavo.Events;

namespace QualavoServer;

public class WebSocketEventPublisher : IEventPublisher
{
    private readonly ConcurrentDictionary<WebSocket, (string Key, string Value)> _subscribers = new();
    private readonly SemaphoreSlim _sendLock = new(1, 1);

    /// <summary>Keeps the socket subscribed to its filter until the app closes it.</summary>
    public async Task SubscribeAsync(WebSocket socket, string? eventFilter, CancellationToken cancellationToken)
    {
        var parts = (eventFilter ?? "").Split(':', 2);
        _subscribers[socket] = (parts[0], parts.Length > 1 ? parts[1] : "");
        var buffer = new byte[1024];
        try
        {
            while (socket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
            {
                var received = await socket.ReceiveAsync(buffer, cancellationToken);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
        }
        finally
        {
            _subscribers.TryRemove(socket, out _);
        }
    }

    public async Task<bool> PublishEventAsync<T>(string source, T eventDetail, CancellationToken cancellationToken = default) where T : BaseEvent
    {
        var detail = JObject.FromObject(eventDetail, JsonSerializer.Create(Json.CamelNumbers));
        var message = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { detailType = typeof(T).Name, source, detail }));
        var sent = false;
        await _sendLock.WaitAsync(cancellationToken);
        try
        {
            foreach (var (socket, filter) in _subscribers)
            {
                var value = detail.Properties().FirstOrDefault(p => p.Name.Equals(filter.Key, StringComparison.OrdinalIgnoreCase))?.Value;
                if (value == null || !string.Equals(value.ToString(), filter.Value, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                try
                {
                    await socket.SendAsync(message, WebSocketMessageType.Text, true, cancellationToken);
                    sent = true;
                }
                catch (WebSocketException)
                {
                    _subscribers.TryRemove(socket, out _);
                }
            }
        }
        finally
        {
            _sendLock.Release();
        }

        return sent;
    }
}
