/*
 * Tour status flags; Reassigned (64) is defined, but All (63) covers only Created through
 * Upcoming.
 */
namespace Qualavo.GuardTours.Contract.Model;

[Flags]
public enum TourStatus
{
    Unknown = 0,
    Created = 1 << 0,
    InProgress = 1 << 1,
    Paused = 1 << 2,
    Completed = 1 << 3,
    Canceled = 1 << 4,
    Upcoming = 1 << 5,
    Reassigned = 1 << 6,

    All = Created | InProgress | Paused | Completed | Canceled | Upcoming,
}
