/*
 * Identifies a tour route to archive, along with its work order lineage id.
 */
using Qualavo.GuardTours.Contract.Common;

namespace Qualavo.GuardTours.Contract.ArchiveTourRoute;

public class ArchiveTourRouteRequest : IWorkOrderLineageBasedRequest
{
    public Guid TourRouteId { get; set; }
    public Guid WorkOrderLineageId { get; set; }
}
