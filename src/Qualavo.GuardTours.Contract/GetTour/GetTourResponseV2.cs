/*
 * Wraps one tour; the alias makes Tour mean the Common type.
 */
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.Model;
using Tour = Qualavo.GuardTours.Contract.Common.Tour;

namespace Qualavo.GuardTours.Contract.GetTour;

public class GetTourResponseV2
{
    public Tour Tour { get; set; }
}
