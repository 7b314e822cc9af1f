/*
 * Marks requests tied to a work order lineage by its id.
 */
namespace Qualavo.GuardTours.Contract;

public interface IWorkOrderLineageBasedRequest
{
    Guid WorkOrderLineageId { get; set; }
}
