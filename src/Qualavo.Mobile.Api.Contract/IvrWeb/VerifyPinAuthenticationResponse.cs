/*
 * Result of PIN verification: Status names the outcome, next to the resolved customer, work order,
 * employee and schedule ids, any candidate schedules, the destination data and any takeover
 * options. Most ids are nullable, so a verification that stops early can leave them unset. The
 * nested types each hold one candidate schedule, the destination check values, or one takeover
 * option.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class VerifyPinAuthenticationResponse
{
    public int CustomerId { get; set; }

    public int ExpirationMinutes { get; set; }

    public int WorkOrderId { get; set; }

    public string WorkOrderPin { get; set; }

    public int? EmployeeId { get; set; }

    public int? EmployeeScheduleId { get; set; }

    public int? ClientId { get; set; }

    public string EmployeePin { get; set; }

    public Guid? EmployeeUuid { get; set; }

    public string EmployeeName { get; set; }

    public int? ScheduleId { get; set; }

    /// <summary>
    /// Each item pairs an employee schedule id with its schedule id, its local and UTC times, and
    /// site details.
    /// </summary>
    public List<EmployeeScheduleItem> EmployeeScheduleItemList { get; set; }

    public DestinationClass Destination { get; set; }

    public VerificationStatus Status { get; set; }

    public List<TakeoverOptionItem> TakeoverOptions { get; set; }

    public class EmployeeScheduleItem
    {
        public int EmployeeScheduleId { get; set; }

        public int ScheduleId { get; set; }

        public DateTime StartDateLocal { get; set; }

        public DateTime EndDateLocal { get; set; }

        public DateTime StartDateUtc { get; set; }

        public DateTime EndDateUtc { get; set; }

        public string LocationName { get; set; }

        public string PositionName { get; set; }

        /// <summary>
        /// Site address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Site city.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Site state abbreviation.
        /// </summary>
        public string StateAbbreviation { get; set; }

        public string PostalCode { get; set; }
    }

    /// <summary>
    /// Distance, coordinates and GpsToleranceMeters are all nullable, so any of them can be
    /// missing.
    /// </summary>
    public class DestinationClass
    {
        public double? Distance { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public int? GpsToleranceMeters { get; set; }
    }

    /// <summary>
    /// One takeover option: an id, optional local start and end times, and the assigned employee's
    /// id with first and last names kept separate.
    /// </summary>
    public class TakeoverOptionItem
    {
        public int Id { get; set; }

        public DateTime? StartDateLocal { get; set; }

        public DateTime? EndDateLocal { get; set; }

        public int? AssignedEmployeeId { get; set; }

        public string AssignedEmployeeFirstName { get; set; }

        public string AssignedEmployeeLastName { get; set; }
    }

    /// <summary>
    /// Numbered 0 to 14 explicitly so the wire values stay fixed. Success is 0 and so is also the
    /// default, which means a Status that was never set reads as Success. The members whose names
    /// begin with Takeover run from 9 to 14.
    /// </summary>
    public enum VerificationStatus
    {
        Success = 0,
        ConfigurationError = 1,
        DatabaseConnectionError = 2,
        GpsOutOfBounds = 3,
        InvalidPin = 4,
        MultipleEmployeeSchedules = 5,
        EmployeeNoAccess = 6,
        EmployeeScheduleCanceled = 7,
        EmployeeTakeoverPossible = 8,
        TakeoverFailed = 9,
        TakeoverGpsOutOfBounds = 10,
        TakeoverInvalidPin = 11,
        TakeoverNoActiveSchedule = 12,
        TakeoverNoLongerPossible = 13,
        TakeoverSelect = 14
    }
}
