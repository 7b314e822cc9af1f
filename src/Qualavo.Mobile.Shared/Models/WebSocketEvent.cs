/*
 * Envelope for a websocket event whose detail must derive from BaseEvent, plus type and source
 * strings.
 */
using Qualavo.Events;

namespace Qualavo.Mobile.Shared.Models;

public class WebSocketEvent<T> where T : BaseEvent
{
    public T Detail { get; set; }

    public string DetailType { get; set; }

    public string Source { get; set; }
}
