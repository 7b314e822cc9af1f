/*
 * Asks for tours from several schedules at once, each paired with its work order lineage, filtered
 * by a status that defaults to TourStatus.All.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.GetToursBySchedule;

public class GetTourListBySchedulesRequest
{
    public TourStatus Statuses { get; set; } = TourStatus.All;
    public IList<ScheduleInfo> ScheduleInfos { get; set; }

    public class ScheduleInfo
    {
        public int ScheduleId { get; set; }
        public Guid WorkOrderLineageId { get; set; }
    }
}
