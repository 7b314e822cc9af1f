/*
 * Holds what is known about a PIN: customer, client and location ids and address, clock-in state,
 * schedule times and status, work-order details, check-in timing and the last clock punch. Several
 * members reuse nested classes and enums from GetPinInfoResponse, so they follow that API
 * contract's shapes.
 */
using Qualavo.Mobile.Api.Contract.IvrWeb;

namespace Qualavo.Mobile.Shared.Models;
public class PinInfo
{
    public string Pin { get; set; }
    /// <summary>
    /// AllClocks holds clock records of the API's ClockClass type; ClockLast further down holds a
    /// single record of the same type.
    /// </summary>
    public List<GetPinInfoResponse.ClockClass> AllClocks { get; set; }
    public Guid? SessionUuid { get; set; }
    public int CustomerId { get; set; }
    public int LocationId { get; set; }
    public string LocationAddress { get; set; }
    public string LocationName { get; set; }
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public bool IsClockedIn { get; set; }
    public int ClientId { get; set; }
    /// <summary>
    /// Schedule start and end appear here in local time and again further down in UTC as
    /// StartDateUtc and EndDateUtc; all four are nullable.
    /// </summary>
    public DateTime? StartDateLocal { get; set; }
    public DateTime? EndDateLocal { get; set; }
    /// <summary>
    /// The last punch time is kept both as local time and as UTC.
    /// </summary>
    public DateTime? LastPunchDateTimeLocal { get; set; }
    public DateTime? LastPunchDateTimeUtc { get; set; }
    public bool IsEmployee { get; set; }
    public bool ShowClockInOut { get; set; }
    public int WorkOrderId { get; set; }
    public string WorkOrderToken { get; set; }
    public string WorkOrderPin { get; set; }
    /// <summary>
    /// CheckInInterval is a nullable decimal, separate from NextCheckInTimeUtc, which holds a UTC
    /// point in time.
    /// </summary>
    public decimal? CheckInInterval { get; set; }
    public DateTime? ClockLastTimeLocal { get; set; }
    public DateTime? NextCheckInTimeUtc { get; set; }
    /// <summary>
    /// Typed as object rather than bool, unlike ClockLastIsStatusCheck, so code reading it cannot
    /// assume a boolean.
    /// </summary>
    public object IsStatusCheck { get; set; }
    public int ScheduleId { get; set; }
    public Guid ScheduleUuid { get; set; }
    public string EmployeeName { get; set; }
    public bool IsScheduleAmbiguous { get; set; }
    public bool IncidentOnly { get; set; }
    public string InboundPhoneNumber { get; set; }
    public DateTime? EndDateUtc { get; set; }
    public DateTime? StartDateUtc { get; set; }
    /// <summary>
    /// Both API enums are nullable; null means no status or last clock type was set.
    /// </summary>
    public GetPinInfoResponse.ScheduleClass.ScheduleStatusType? ScheduleStatus { get; set; }
    public GetPinInfoResponse.ClockTypeEnum? ClockLastType { get; set; }
    public GetPinInfoResponse.ClockClass ClockLast { get; set; }
    public bool ClockLastIsStatusCheck { get; set; }
    public bool AttendanceVerificationRequired { get; set; }
}
