/*
 * Weekday flags used by the extension methods, from Sunday = 1 doubling up to Saturday = 64.
 */
namespace Qualavo.GuardTours.Contract.Model;

[Flags]
public enum TourDayOfWeek
{
    None = 0,
    Sunday = 1,
    Monday = Sunday * 2,
    Tuesday = Monday * 2,
    Wednesday = Tuesday * 2,
    Thursday = Wednesday * 2,
    Friday = Thursday * 2,
    Saturday = Friday * 2
}
