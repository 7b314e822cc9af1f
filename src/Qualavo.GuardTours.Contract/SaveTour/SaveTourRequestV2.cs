/*
 * Save payload wrapping a Common tour with its schedule and work order lineage ids; null! on Tour
 * only silences nullable warnings.
 */
using System;
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.Common.Enums;
using Qualavo.GuardTours.Contract.Interfaces;
using Qualavo.GuardTours.Contract.JsonConverters;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.SaveTour;

public class SaveTourRequestV2 : IScheduleRequest
{
    public GuardTours.Contract.Common.Tour Tour { get; set; } = null!;
    public int ScheduleId { get; set; }
    public Guid WorkOrderLineageId { get; set; }
}
