/*
 * Classifies a tour's timing as now, upcoming or past.
 */
namespace Qualavo.Mobile.Shared;

public enum TourTiming
{
    Now,
    Upcoming,
    Past,
}
