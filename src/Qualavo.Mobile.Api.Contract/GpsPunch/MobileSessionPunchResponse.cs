/*
 * Outcome of a mobile punch: the PunchResult, the expected coordinates and tolerance, failure
 * text, and the schedule ids it matched.
 */
namespace Qualavo.Mobile.Api.Contract.GpsPunch;

public class MobileSessionPunchResponse : ModelStateResponse
{
    public PunchResult PunchResult { get; set; }

    public virtual double? ExpectedLatitude { get; set; }

    public virtual double? ExpectedLongitude { get; set; }

    public virtual int GpsPunchToleranceMeters { get; set; }

    public virtual string FailureReason { get; set; }

    public virtual string FailureTitle { get; set; }

    public bool WorkOrderHasChanged { get; set; }

    public List<int> MatchedScheduleIds { get; set; }

    /// <summary>
    /// A single optional schedule id, set apart from the MatchedScheduleIds list.
    /// </summary>
    public int? EmployeeScheduleId { get; set; }
}
