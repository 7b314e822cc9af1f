/*
 * Describes an assigned tour with its route and status. InProgress also counts reassigned tours,
 * and IsCompleted defers to the route's tags.
 */
using Qualavo.GuardTours.Contract.Model;
using System;

namespace Qualavo.Mobile.Shared.Models.Tours
{
    public class Tour
    {
        public Guid TourId { get; set; }

        public string Name { get; set; } = string.Empty;

        public string StartingPoint { get; set; } = string.Empty;

        public DateTime? TourStartDate { get; set; }

        public DateTime? ActualTourStartDate { get; set; }

        public DateTime? TourRequiredCompletionDate { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public bool InProgress => Status == TourStatus.InProgress || Status == TourStatus.Reassigned;

        /// <summary>
        /// Gives false when the route or its tags are null, but an empty tag list gives true.
        /// </summary>
        public bool IsCompleted => TourRoute?.Tags?.All(t => t.IsCompleted) == true;

        public Guid TourRouteId { get; internal set; }

        public TourRoute TourRoute { get; set; }

        public TourStatus Status { get; internal set; }
    }
}
