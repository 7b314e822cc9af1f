/*
 * Asks for one schedule's tours, filtered by a status that defaults to TourStatus.All.
 */
using Qualavo.GuardTours.Contract.Interfaces;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.GetToursBySchedule;

public class GetToursByScheduleRequest : IScheduleRequest
{
    public int ScheduleId { get; set; }
    public TourStatus Statuses { get; set; } = TourStatus.All;
}
