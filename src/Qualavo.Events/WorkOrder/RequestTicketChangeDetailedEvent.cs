using Qualavo.Common.Enumerations;

namespace Qualavo.Events.WorkOrder;

/// <summary>
/// Extends RequestTicketChangeEvent, so RequestTicketId comes with these fields.
/// </summary>
public class RequestTicketChangeDetailedEvent : RequestTicketChangeEvent
{
    public string ClientName { get; set; }
    public string PositionName { get; set; }
    public string LocationName { get; set; }
    public ServiceTypeInfo ServiceType { get; set; }
    public string Reason { get; set; }
    public string RequestedBy { get; set; }
    /// <summary>
    /// A single string that holds several addresses; split it on commas to get individual
    /// recipients.
    /// </summary>
    public string CommaSeparatedEmails { get; set; }
    public string Phone { get; set; }
    /// <summary>
    /// Nullable, so an unset value is null rather than the 0 that Emergency and Unknown share.
    /// </summary>
    public AssignmentTermsEnum? AssignmentTerms { get; set; }
    public string SiteInstructions { get; set; }
    public SchedulesTemplate ScheduleConfig { get; set; }

    /// <summary>
    /// Fully qualified because the bare name Intercompany would first resolve to the
    /// Qualavo.Events.Intercompany namespace enclosing this one.
    /// </summary>
    public Qualavo.Common.Enumerations.Intercompany IntercompanyType { get; set; }

    public RequestTicketStatus Status { get; set; }

    /// <summary>
    /// Nullable, so a missing rate stays distinct from a rate of 0.
    /// </summary>
    public decimal? VendorRate { get; set; }

    /// <summary>
    /// Unknown is an alias of Emergency: both equal 0, so a value of 0 cannot tell them apart.
    /// ToString on 0 may return either name.
    /// </summary>
    public enum AssignmentTermsEnum
    {
        Emergency,
        Temporary,
        LongTerm,
        Unknown = Emergency,
    }

    /// <summary>
    /// Implicitly numbered from None=0 to IntercompanyFulfillingDeclined=17. If the values travel
    /// as numbers, inserting a member shifts every later value.
    /// </summary>
    public enum RequestTicketStatus
    {
        /// <summary>
        /// This denotes a request ticket that does not exist.
        /// </summary>
        None,

        /// <summary>
        /// A request is in the system.
        /// </summary>
        Open,

        /// <summary>
        /// A request was accepted by a PSP.
        /// </summary>
        InProgress,

        /// <summary>
        /// A request was fulfilled and work was generated for the client.
        /// The PSP has provided a work order fully scheduled for the client.
        /// </summary>
        Closed,

        /// <summary>
        /// A request has been open too long and has been automatically declined.
        /// </summary>
        Declined,

        /// <summary>
        /// A PSP could use this status to inform the client that they accepted the request,
        /// but are trying to find qualified candidates. It is based on time.
        /// </summary>
        PendingDetails,

        /// <summary>
        /// An open requisition was synchronized with a third party system and is awaiting approval for that system.
        /// </summary>
        SyncPendingDetails,

        /// <summary>
        /// An open requisition was synchronized with a third party system and is awaiting processing.
        /// </summary>
        SyncQueued,

        /// <summary>
        /// An open requisition was synchronized with a third party system and is awaiting an approval.
        /// </summary>
        Synced,

        /// <summary>
        /// An open requisition was synchronized with a third party system and was approved for that system.
        /// </summary>
        SyncApproved,

        /// <summary>
        /// The PSP has saved an intercompany work order. This is the starting status of an intercompany work order.
        /// </summary>
        IntercompanySourceSaved,

        /// <summary>
        /// The PSP has requested an intercompany work order. This means the work order can no longer be edited
        /// and a Source RFI has been created.
        /// </summary>
        IntercompanySourceRequested,

        /// <summary>
        /// The PSP has sent an intercompany work order. This means the work order has been sent to the external customer
        /// to be filled.
        /// </summary>
        IntercompanySourceSent,

        /// <summary>
        /// The PSP has accepted an intercompany work order. This means the SW accepted a Source RFI.
        /// </summary>
        IntercompanySourceRequestAccepted,

        /// <summary>
        /// The PSP has declined an intercompany work order. This means the SW declined a Source RFI.
        /// </summary>
        IntercompanySourceRequestDeclined,

        /// <summary>
        /// The PSP has requested a partner to fulfill an intercompany work order. This means the RFI is out
        /// to another PSP to help fill the intercompany work order.
        /// </summary>
        IntercompanyFulfillingRequested,

        /// <summary>
        /// A partner has accepted an intercompany fulfilling work order. This means a SFW accepted a
        /// Fulfilling RFI.
        /// </summary>
        IntercompanyFulfillingAccepted,

        /// <summary>
        /// A partner has declined an intercompany fulfilling work order. This means a SFW declined a
        /// Fulfilling RFI.
        /// </summary>
        IntercompanyFulfillingDeclined,
    }

    public class ServiceTypeInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }

    }

    /// <summary>
    /// Same shape as WorkOrderChangeDetailedEvent.Schedule but a separate type, so edits to one do
    /// not carry over to the other. Times are strings, not TimeSpan.
    /// </summary>
    public class SchedulesTemplate
    {
        public bool IsOngoing { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// No default, so this is null until a producer assigns it.
        /// </summary>
        public List<Week> Weeks { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }

        public class Week
        {
            public List<Shift> Shifts { get; set; }

            /// <summary>
            /// One property per weekday. A null Day and a Day with IsEnabled false are separate
            /// states for consumers to handle.
            /// </summary>
            public class Shift
            {
                public Day Sunday { get; set; }
                public Day Monday { get; set; }
                public Day Tuesday { get; set; }
                public Day Wednesday { get; set; }
                public Day Thursday { get; set; }
                public Day Friday { get; set; }
                public Day Saturday { get; set; }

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
}
