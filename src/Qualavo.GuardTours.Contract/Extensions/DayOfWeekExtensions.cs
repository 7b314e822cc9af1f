/*
 * Converts a System.DayOfWeek to the matching single TourDayOfWeek flag. Any value outside the
 * seven defined days, such as (DayOfWeek)7, maps to None and does not throw.
 */
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.Extensions;

public static class DayOfWeekExtensions
{
    public static TourDayOfWeek MapDayOfWeekToTourDayOfWeek(this DayOfWeek value)
    {
        // A plain cast would not work here, because DayOfWeek.Sunday is 0 while the Sunday flag is
        // 1.
        return value switch
        {
            DayOfWeek.Sunday => TourDayOfWeek.Sunday,
            DayOfWeek.Monday => TourDayOfWeek.Monday,
            DayOfWeek.Tuesday => TourDayOfWeek.Tuesday,
            DayOfWeek.Wednesday => TourDayOfWeek.Wednesday,
            DayOfWeek.Thursday => TourDayOfWeek.Thursday,
            DayOfWeek.Friday => TourDayOfWeek.Friday,
            DayOfWeek.Saturday => TourDayOfWeek.Saturday,
            _ => TourDayOfWeek.None,
        };
    }
}
