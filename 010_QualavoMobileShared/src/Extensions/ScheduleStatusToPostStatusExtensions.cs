using Qualavo.Mobile.Shared.Models;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace Qualavo.Mobile.Shared.Extensions;

public static class ScheduleStatusToPostStatusExtensions
{

  private static readonly Dictionary<ScheduleStatusType, PostStatusEnum> ScheduleStatusToPostStatusMap = new()
  {
    { ScheduleStatusType.Current, PostStatusEnum.OpenPost},
    { ScheduleStatusType.Future, PostStatusEnum.Upcoming},
    { ScheduleStatusType.ClockedOut, PostStatusEnum.ClockedOut},
    { ScheduleStatusType.ClockOutEarly, PostStatusEnum.EarlyClockOut},
    { ScheduleStatusType.ClockOutMissed, PostStatusEnum.MissedClockOut},
    { ScheduleStatusType.CheckInMissed, PostStatusEnum.MissedCheckIn},
    { ScheduleStatusType.Tardy, PostStatusEnum.Tardy},
    { ScheduleStatusType.CheckedIn, PostStatusEnum.ClockedIn},
  };

  public static PostStatusEnum? ToPostStatus(this ScheduleStatusType scheduleStatus)
  {
    if (ScheduleStatusToPostStatusMap.TryGetValue(scheduleStatus, out var postStatus))
    {
      return postStatus;
    }
    return null;
  }
}
