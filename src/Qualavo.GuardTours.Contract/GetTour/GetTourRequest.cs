/*
 * Request naming one tour by Guid within a schedule, as an IScheduleRequest.
 */
using System;
using Qualavo.GuardTours.Contract.Interfaces;

namespace Qualavo.GuardTours.Contract.GetTour;

public class GetTourRequest : IScheduleRequest
{
    public Guid TourId { get; set; }

    public int ScheduleId { get; set; }
}
