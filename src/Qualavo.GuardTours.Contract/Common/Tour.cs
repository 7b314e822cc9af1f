using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.Common;

public class Tour
{
    public Guid TourId { get; set; }
    public int ScheduleId { get; set; }

    public TourRoute Route { get; set; }
    /// <summary>
    /// TourStatus is a flag enum, so this value may hold more than one bit.
    /// </summary>
    public TourStatus Status { get; set; }

    /// <summary>
    /// LocalTime: the local time of the location the schedule is meant for.
    /// </summary>
    public DateTime StartTimeLocal { get; set; }

    /// <summary>
    /// LocalTime: the local time of the location the schedule is meant for.
    /// </summary>
    public DateTime? EndTimeLocal { get; set; }

    public ExpectedTours MatchedExpectedTour { get; set; }
    /// <summary>
    /// Starts as an empty list, so it is non-null unless a caller assigns null.
    /// </summary>
    public IList<CheckpointResult> CheckpointResults { get; set; } = new List<CheckpointResult>();
}
