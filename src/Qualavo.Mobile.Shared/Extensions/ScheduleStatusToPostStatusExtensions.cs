/*
 * Converts a schedule status from the PIN info contract into the app's post status through a fixed
 * lookup table. It returns null for any status that has no entry.
 */
using Qualavo.Mobile.Shared.Models;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace Qualavo.Mobile.Shared.Extensions;

public static class ScheduleStatusToPostStatusExtensions
{

  /// <summary>
  /// Eight statuses are mapped. MissedStatusCheck becomes MissedCheckIn. No entry leads to
  /// Undefined, CheckedIn, Pending or Incident.
  /// </summary>
  private static readonly Dictionary<ScheduleStatusType, PostStatusEnum> ScheduleStatusToPostStatusMap = new()
  {
    { ScheduleStatusType.OpenPost, PostStatusEnum.OpenPost},
    { ScheduleStatusType.Upcoming, PostStatusEnum.Upcoming},
    { ScheduleStatusType.ClockedOut, PostStatusEnum.ClockedOut},
    { ScheduleStatusType.EarlyClockOut, PostStatusEnum.EarlyClockOut},
    { ScheduleStatusType.MissedClockOut, PostStatusEnum.MissedClockOut},
    { ScheduleStatusType.MissedStatusCheck, PostStatusEnum.MissedCheckIn},
    { ScheduleStatusType.Tardy, PostStatusEnum.Tardy},
    { ScheduleStatusType.ClockedIn, PostStatusEnum.ClockedIn},
  };

  /// <summary>
  /// Returns null, not Undefined, for an unmapped status, so callers must choose their own
  /// fallback.
  /// </summary>
  public static PostStatusEnum? ToPostStatus(this ScheduleStatusType scheduleStatus)
  {
    if (ScheduleStatusToPostStatusMap.TryGetValue(scheduleStatus, out var postStatus))
    {
      return postStatus;
    }
    return null;
  }
}
