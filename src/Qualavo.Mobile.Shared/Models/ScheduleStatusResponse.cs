/*
 * A BaseEvent, usable as a WebSocketEvent detail, carrying a schedule's uuid.
 */
using Qualavo.Events;

namespace Qualavo.Mobile.Shared.Models;

public class ScheduleStatusResponse : BaseEvent
{
    public Guid ScheduleUuid { get; set; }
}
