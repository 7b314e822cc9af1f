using System;

namespace Qualavo.Events.Punch;

/// <summary>
/// Unlike the nullable expected coordinates, GpsPunchToleranceMeters is a plain int, so it reads 0
/// when no distance check applied.
/// </summary>
public class MobileSessionPunchEvent : BaseEvent
{
    public Guid SessionUuid { get; set; }
    /// <summary>
    /// A default-initialized value is 0, which none of the PunchResultEnum members use.
    /// </summary>
    public PunchResultEnum PunchResult { get; set; }
    public string PunchStatus { get; set; }

    /// <summary>
    /// Present if available for failures caused by distance. Less than 0 means the site is not configured with gps data.
    /// </summary>
    public virtual double? ExpectedLatitude { get; set; }

    /// <summary>
    /// Present if available for failures caused by distance. Less than 0 means the site is not configured with gps data.
    /// </summary>
    public virtual double? ExpectedLongitude { get; set; }

    /// <summary>
    /// Present if available for failures caused by distance.
    /// </summary>
    public virtual int GpsPunchToleranceMeters { get; set; }

    /// <summary>
    /// Descriptive reason why a punch failed for human readers.
    /// </summary>
    public virtual string FailureReason { get; set; }

    /// <summary>
    /// Descriptive title why a punch failed for human readers.
    /// </summary>
    public virtual string FailureTitle { get; set; }

    public bool WorkOrderHasChanged { get; set; }

    /// <summary>
    /// Numbering starts at 1, so 0 means unset rather than any of these results. Keep that gap if
    /// members are added.
    /// </summary>
    public enum PunchResultEnum
    {
        /// <summary>
        /// Permission has been granted to see that there's a WO that can be worked and on what time.
        /// </summary>
        Successful = 1,

        /// <summary>
        /// GPS coords given, but are too far away from location. Employee should likely try again since
        /// they could get closer to the location and try again.
        /// </summary>
        Retryable = 2,

        /// <summary>
        /// GPS coords are not given and cannot be used to check log in. Your identity has not been sufficiently
        /// established and that cannot be corrected.
        /// </summary>
        NonRetryable = 3,

        /// <summary>
        /// GPS coords were given and location is good, but there are no WOs at this location in that time range.
        /// This location may be somewhere in the list, but the time sent to the mobile service doesn't match.
        /// Perhaps device time issues. Or perhaps no result was found and none of the locations matched the location.
        /// </summary>
        MissingSchedule = 4,
    }
}
