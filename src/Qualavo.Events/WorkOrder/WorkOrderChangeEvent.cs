/*
 * Base event fields plus the number of the changed work order.
 */
namespace Qualavo.Events.WorkOrder;

public class WorkOrderChangeEvent : BaseEvent
{
    public string WorkOrderNumber { get; set; }
}
