/*
 * Holds a route's identity, its schedule and work order links, its tags, an optional centre point
 * and radius, and the expected tours it can match.
 */
using Qualavo.GuardTours.Contract.Model;
using System;
using System.Collections.Generic;

namespace Qualavo.Mobile.Shared.Models.Tours
{
    public class TourRoute
    {
        public Guid TourRouteId { get; set; }

        public Guid WorkOrderLineageId { get; set; }

        public int ScheduleId { get; set; }

        /// <summary>
        /// Each new instance gets a fresh TourId and the local creation time as StartTime unless
        /// they are overwritten.
        /// </summary>
        public Guid TourId { get; set; } = Guid.NewGuid();

        public DateTime StartTime { get; set; } = DateTime.Now;

        public IList<Tag> Tags { get; set; } = new List<Tag>();

        public int? Radius { get; set; }

        public double? Longitude { get; set; }

        public double? Latitude { get; set; }

        public ExpectedTours MatchedExpectedTour { get; set; }

        public ExpectedTours[] ExpectedTours { get; set; }

        public CheckpointOrder Order { get; set; }
    }
}
