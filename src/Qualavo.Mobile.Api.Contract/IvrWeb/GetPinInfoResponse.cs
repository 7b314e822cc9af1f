/*
 * Bundles what a client gets for a work order PIN: session, customer and work order identity,
 * flags that shape the client's behaviour, pending broadcasts, and nested views of the client,
 * location, position, employee, schedule and clock events. The nested types are plain holders, and
 * the nullable members mark data the response may leave out. Clock events use this file's own
 * ClockTypeEnum, which is separate from the like-named enums in the punch requests.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetPinInfoResponse : ModelStateResponse
{
    /// <summary>
    /// Nullable, so "no session" can be told apart from an empty Guid.
    /// </summary>
    public Guid? SessionUuid { get; set; }

    public decimal? CheckInInterval { get; set; }

    public string Fulfillment { get; set; }

    public int CustomerId { get; set; }

    public int WorkOrderId { get; set; }

    public string WorkOrderPin { get; set; }

    public string WorkOrderToken { get; set; }

    /// <summary>
    /// Marked Obsolete, so any code that reads or sets it gets a compiler warning.
    /// </summary>
    [Obsolete("Only used for IncidentOnly determination previously in apps.")]
    public bool IsCallerIdRequired { get; set; }

    public bool AttendanceVerificationRequired { get; set; }

    public bool HasOfficerInstructions { get; set; }

    public bool Is24HourBackToBack { get; set; }

    public string InboundPhoneNumber { get; set; }

    /// <summary>
    /// Nullable bool, so null (not reported) is distinct from an explicit false.
    /// </summary>
    public bool? IncidentOnly { get; set; }

    /// <summary>
    /// Reuses the broadcast response type, so the nested Broadcasts also carries its own Errors and
    /// Message fields.
    /// </summary>
    public GetBroadcastMessagesForMobileResponse Broadcasts { get; set; }

    public ClientClass Client { get; set; }

    public ClientLocationClass ClientLocation { get; set; }

    public ClientPositionClass ClientPosition { get; set; }

    /// <summary>
    /// ClockLast and AllClocks both use ClockClass, where IsPreviousSchedule flags a clock event
    /// tied to an earlier schedule.
    /// </summary>
    public ClockClass ClockLast { get; set; }

    public List<ClockClass> AllClocks { get; set; }

    public EmployeeClass Employee { get; set; }

    public ScheduleClass Schedule { get; set; }

    public class ClientClass
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class ClientLocationClass
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }
    }

    public class ClientPositionClass
    {
        public string Name { get; set; }
    }

    public class EmployeeClass
    {
        /// <summary>
        /// Id and EmployeeUuid are nullable, so a response can name an employee without either
        /// identifier.
        /// </summary>
        public int? Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Employee PIN number.
        /// </summary>
        public string Pin { get; set; }

        /// <summary>
        /// Employee unique identifier.
        /// </summary>
        public Guid? EmployeeUuid { get; set; }
    }

    /// <summary>
    /// Start and end are each given twice, in local and in UTC form, so a client can use either one
    /// without converting time zones.
    /// </summary>
    public class ScheduleClass
    {
        public int Id { get; set; }

        /// <summary>
        /// Schedule Unique Identifier
        /// </summary>
        public Guid ScheduleUuid { get; set; }

        public DateTime StartDateLocal { get; set; }

        public DateTime StartDateUtc { get; set; }

        public DateTime EndDateLocal { get; set; }

        public DateTime EndDateUtc { get; set; }

        [Obsolete("Only used for IncidentOnly determination previously in apps.")]
        public bool IsAcceptingMobilePunches { get; set; }

        public bool IsScheduleAmbiguous { get; set; }

        /// <summary>
        /// Nullable; when set, it holds a ScheduleStatusType value. Those values have no explicit
        /// numbers and so count from 0: Tardy is 0, ClockedIn is 1, and so on up to
        /// SecurityProviderReplaced at 10.
        /// </summary>
        public ScheduleStatusType? ScheduleStatus { get; set; }

        public int? Timeliness { get; set; }

        public DateTime? TimelinessExpectedUtc { get; set; }

        public enum ScheduleStatusType
        {
            Tardy,
            ClockedIn,
            EarlyClockOut,
            MissedClockOut,
            Upcoming,
            Canceled,
            Undetermined,
            MissedStatusCheck,
            ClockedOut,
            OpenPost,
            SecurityProviderReplaced
        }
    }

    public class ClockClass
    {
        public ClockTypeEnum Type { get; set; }

        public bool IsStatusCheck { get; set; }

        public DateTime? TimeLocal { get; set; }

        public DateTime? TimeUtc { get; set; }

        public bool IsPreviousSchedule { get; set; }
    }

    /// <summary>
    /// Starts at 1, so a ClockClass whose Type was never set holds 0, which is neither In nor Out.
    /// </summary>
    public enum ClockTypeEnum
    {
        In = 1,
        Out
    }
}
