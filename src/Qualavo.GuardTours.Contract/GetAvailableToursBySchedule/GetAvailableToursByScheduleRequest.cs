/*
 * Request naming one schedule by id, through the IScheduleRequest contract.
 */
using Qualavo.GuardTours.Contract.Interfaces;

namespace Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;

public class GetAvailableToursByScheduleRequest : IScheduleRequest
{
    public int ScheduleId { get; set; }
}
