/*
 * Full description of a changed work order, extending WorkOrderChangeEvent with client, position,
 * location, contact, assignment, recurring schedule and guard tour template data. The nested
 * Location, Schedule and TourTemplateConfig classes carry those parts, and Schedule nests weeks of
 * shifts, each with per-day switches and optional time overrides. Two obsolete read-only members,
 * LocationName and Location.Radius, forward to their newer counterparts so older readers still get
 * values.
 */
using Qualavo.Common.Enumerations;

namespace Qualavo.Events.WorkOrder;

public class WorkOrderChangeDetailedEvent : WorkOrderChangeEvent
{
    public Guid WorkOrderLineageId { get; set; }
    public string ClientName { get; set; }
    public string PositionName { get; set; }

    /// <summary>
    /// Has no setter; the null-conditional access makes it return null whenever LocationInfo is
    /// null.
    /// </summary>
    [Obsolete("Use Location.Name instead")]
    public string LocationName => LocationInfo?.Name;

    public Location LocationInfo { get; set; }
    public string Reason { get; set; }
    public string RequestedBy { get; set; }
    public string CommaSeparatedEmails { get; set; }
    public string Phone { get; set; }
    public bool IsArmed { get; set; }
    public bool IsOffDuty { get; set; }
    public AssignmentTermsEnum? AssignmentTerms { get; set; }
    public string SiteInstructions { get; set; }
    public Schedule ScheduleConfig { get; set; }
    public List<TourTemplateConfig> TourTemplates { get; set; }
    public string Pin { get; set; }
    public string MobileAppUrl { get; set; }
    public string IvrPhoneNumber { get; set; }

    /// <summary>
    /// Set when the work order should be synced to our third party system.
    /// </summary>
    public bool PublishToExternalSystem { get; set; }

    public Qualavo.Common.Enumerations.Intercompany IntercompanyType { get; set; }

    public List<ExternalSystem> ExternalIntegrations { get; set; } = new();

    /// <summary>
    /// Unknown has the same value, 0, as Emergency, so an unset value cannot be told apart from
    /// Emergency.
    /// </summary>
    public enum AssignmentTermsEnum
    {
        Emergency,
        Temporary,
        LongTerm,
        Unknown = Emergency,
    }

    public class Location
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        [Obsolete("Use GpsPunchToleranceMeters")]
        public int Radius => GpsPunchToleranceMeters;
        public int GpsPunchToleranceMeters { get; set; }
    }

    public class Schedule
    {
        public bool IsOngoing { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// No initializer, so Weeks, and likewise each week's Shifts, are null until assigned.
        /// </summary>
        public List<Week> Weeks { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }

        public class Week
        {
            public List<Shift> Shifts { get; set; }

            public class Shift
            {
                public Day Sunday { get; set; }
                public Day Monday { get; set; }
                public Day Tuesday { get; set; }
                public Day Wednesday { get; set; }
                public Day Thursday { get; set; }
                public Day Friday { get; set; }
                public Day Saturday { get; set; }

                /// <summary>
                /// Shift times are kept as strings, and no format is enforced here.
                /// </summary>
                public string EndTime { get; set; }
                public string StartTime { get; set; }

                public class Day
                {
                    public bool IsEnabled { get; set; }
                    public string OverriddenEndTime { get; set; }
                    public string OverriddenStartTime { get; set; }
                }
            }
        }
    }

    public class TourTemplateConfig
    {
        public Guid Uuid { get; set; }

        /// <summary>
        /// An int for the template itself, separate from the string Version on BaseEvent.
        /// </summary>
        public int Version { get; set; }

        public List<GuardTourWeek> Weeks { get; set; } = new();

        public class GuardTourWeek
        {
            public int Number { get; set; }

            /// <summary>
            /// Prefilled with all seven days, each mapped to an empty slot list, so a lookup by any
            /// DayOfWeek finds a list on a freshly built week.
            /// </summary>
            public Dictionary<DayOfWeek, List<TimeSlot>> Days { get; set; } = new()
            {
                { DayOfWeek.Sunday, new() },
                { DayOfWeek.Monday, new() },
                { DayOfWeek.Tuesday, new() },
                { DayOfWeek.Wednesday, new() },
                { DayOfWeek.Thursday, new() },
                { DayOfWeek.Friday, new() },
                { DayOfWeek.Saturday, new() },
            };
        }

        public class TimeSlot
        {
            /// <summary>
            /// Local times are kept as strings, and no format is enforced here.
            /// </summary>
            public string StartTimeLocal { get; set; }

            public string EndTimeLocal { get; set; }

            /// <summary>
            /// Plain int with no range check.
            /// </summary>
            public int Quantity { get; set; }
        }
    }
}
