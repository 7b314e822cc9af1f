/*
 * Converts tours between local tour routes, server contract tours and available tour records.
 */
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.Helpers.Interfaces;

public interface ITourDataHelper
{
  /// <summary>
  /// The tour route type is generic but must derive from TourRoute. The end date and the paused
  /// flag are optional and default to null.
  /// </summary>
  Qualavo.GuardTours.Contract.Common.Tour BuildTour<T>(T tourRoute, DateTime startDate, DateTime? endDate = null, bool? isPaused = null) where T : TourRoute;
  TourRoute CreateTourRouteFromServerTour(Qualavo.GuardTours.Contract.Common.Tour serverTour);
  Tour GetTourForAvailableTour(TourAvailableV2 availableTour);
}
