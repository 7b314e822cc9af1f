namespace Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;

/// <summary>
/// The times below are DateTime, but only hour and minute carry meaning, so compare them by
/// TimeOfDay, not by the full value.
/// </summary>
public class TourAvailableV2
{
    public Guid TourRouteId { get; set; }
    public string TourRouteName { get; set; }
    /// <summary>
    /// TourRouteId is always present, but TourId may be null.
    /// </summary>
    public Guid? TourId { get; set; }
    public Common.Enums.TourStatus Status { get; set; }

    /// <summary>
    /// LocalTime: the local time of the location the schedule is meant for.
    /// It only contains hour and minutes. Ignore the date.
    /// </summary>
    public DateTime StartTimeLocal { get; set; }

    /// <summary>
    /// LocalTime: the local time of the location the schedule is meant for.
    /// It only contains hour and minutes. Ignore the date.
    /// </summary>
    public DateTime? ActualStartTimeLocal { get; set; }

    /// <summary>
    /// LocalTime: the local time of the location the schedule is meant for.
    /// It only contains hour and minutes. Ignore the date.
    /// </summary>
    public DateTime? EndTimeLocal { get; set; }
    public string StartingPoint { get; set; }
}
