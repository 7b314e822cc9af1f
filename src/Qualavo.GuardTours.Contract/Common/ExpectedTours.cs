using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.Common;

public class ExpectedTours
{
    // Days is a flag enum. Stored as a number.
    public TourDayOfWeek Days { get; set; }

    public TimeOnly StartTimeLocal { get; set; }
    public TimeOnly EndTimeLocal { get; set; }

    /// <summary>
    /// Equal start and end also count as overnight. For example, 22:00–06:00 and 08:00–08:00 both
    /// return true.
    /// </summary>
    public bool IsOverNight => StartTimeLocal >= EndTimeLocal;
}
