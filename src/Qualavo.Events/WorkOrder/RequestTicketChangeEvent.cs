/*
 * Base event fields plus the integer id of a changed request ticket.
 */
namespace Qualavo.Events.WorkOrder;

public class RequestTicketChangeEvent : BaseEvent
{
    public int RequestTicketId { get; set; }
}
