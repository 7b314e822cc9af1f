/*
 * Weekday helpers on TourDayOfWeek flags: a membership test, stepping a day back or forward with
 * wrap-around, and conversion to System.DayOfWeek. The shifts treat the value as a bit pattern, so
 * a combined set moves as a whole.
 */
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.Extensions;

public static class TourDayOfWeekExtensions
{
    /// <summary>
    /// HasFlag with None as day always returns true, since zero is contained in every value.
    /// </summary>
    public static bool Includes(this TourDayOfWeek value, TourDayOfWeek day) => value.HasFlag(day);

    /// <summary>
    /// Sunday wraps to Saturday; any other day halves, e.g. Monday 2 &gt;&gt; 1 = 1, which is
    /// Sunday. The set Monday|Wednesday (10) becomes 5, which is Sunday|Tuesday.
    /// </summary>
    public static TourDayOfWeek PreviousDay(this TourDayOfWeek value)
    {
        return value switch
        {
            TourDayOfWeek.Sunday => TourDayOfWeek.Saturday,
            TourDayOfWeek.None => TourDayOfWeek.None,
            _ => (TourDayOfWeek)((int)value >> 1),
        };
    }
    /// <summary>
    /// Saturday wraps to Sunday; any other day doubles, e.g. Friday 32 &lt;&lt; 1 = 64, which is
    /// Saturday.
    /// </summary>
    public static TourDayOfWeek NextDay(this TourDayOfWeek value)
    {
        return value switch
        {
            TourDayOfWeek.Saturday => TourDayOfWeek.Sunday,
            TourDayOfWeek.None => TourDayOfWeek.None,
            _ => (TourDayOfWeek)((int)value << 1),
        };
    }

    /// <summary>
    /// Only a single day maps to a DayOfWeek; None or any combined set yields null.
    /// </summary>
    public static DayOfWeek? MapTourDayOfWeekToDayOfWeek(this TourDayOfWeek value)
    {
        return value switch
        {
            TourDayOfWeek.Sunday => DayOfWeek.Sunday,
            TourDayOfWeek.Monday => DayOfWeek.Monday,
            TourDayOfWeek.Tuesday => DayOfWeek.Tuesday,
            TourDayOfWeek.Wednesday => DayOfWeek.Wednesday,
            TourDayOfWeek.Thursday => DayOfWeek.Thursday,
            TourDayOfWeek.Friday => DayOfWeek.Friday,
            TourDayOfWeek.Saturday => DayOfWeek.Saturday,
            _ => null,
        };
    }
}
