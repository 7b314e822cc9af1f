/*
 * Groups tours by schedule id, reusing GetToursByScheduleResponse.Tour; each group's list starts
 * empty, but ScheduleTours starts null.
 */
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.GetToursBySchedule;

namespace Qualavo.GuardTours.Contract.GetTourListBySchedules;

public class GetTourListBySchedulesResponse
{
    public IList<ToursForSchedule> ScheduleTours { get; set; }

    public class ToursForSchedule
    {
        public int ScheduleId { get; set; }
        public IList<GetToursByScheduleResponse.Tour> Tours { get; set; } = new List<GetToursByScheduleResponse.Tour>();
    }
}
