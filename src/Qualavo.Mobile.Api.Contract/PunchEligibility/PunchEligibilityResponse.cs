/*
 * Eligibility outcome that shares PunchResult with the GPS punch response. It adds a PunchStatus
 * string and has no EmployeeScheduleId, and otherwise has the same expected location, tolerance
 * and failure fields.
 */
using Qualavo.Mobile.Api.Contract.GpsPunch;

namespace Qualavo.Mobile.Api.Contract.PunchEligibility;

public class PunchEligibilityResponse : ModelStateResponse
{
    public PunchResult PunchResult { get; set; }

    public string PunchStatus { get; set; }

    public virtual double? ExpectedLatitude { get; set; }

    public virtual double? ExpectedLongitude { get; set; }

    public virtual int GpsPunchToleranceMeters { get; set; }

    public virtual string FailureReason { get; set; }

    public virtual string FailureTitle { get; set; }

    public bool WorkOrderHasChanged { get; set; }

    public List<int> MatchedScheduleIds { get; set; }
}
