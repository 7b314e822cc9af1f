/*
 * Requests one tour route by Guid within a work order lineage.
 */
using System;

namespace Qualavo.GuardTours.Contract.GetTourRoute;

public class GetTourRouteRequest : IWorkOrderLineageBasedRequest
{
    public Guid TourRouteId { get; set; }
    public Guid WorkOrderLineageId { get; set; }
}
