/*
 * Bundles three lists of Common types; none has an initializer, so each is null until assigned.
 */
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common;

namespace Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;

public class GetAvailableToursByScheduleResponseV2
{
    public IList<TourRoute> TourRoutes { get; set; }
    public IList<Tour> ExistingTours { get; set; }
    public IList<TourAvailableV2> Tours { get; set; }
}
