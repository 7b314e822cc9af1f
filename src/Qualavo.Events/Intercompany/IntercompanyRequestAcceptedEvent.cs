/*
 * Base event fields plus the work order number of an accepted intercompany request.
 */
namespace Qualavo.Events.Intercompany;

public class IntercompanyRequestAcceptedEvent : BaseEvent
{
    public string WorkOrderNumber { get; set; }
}
