using static Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse;
using Qualavo.Mobile.Shared.Models;
using System;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace Qualavo.Mobile.Shared.Helpers
{
    public static class ScheduleStatusHelper
    {
        /// <summary>
        /// Depending on what the Schedule type is and which clock in/out buttons the guard has previously tapped, determine
        /// if the schedule status is stale. This ensures the app knows what state the app should be in and can adjust the
        /// buttons that should be shown to the guard.
        /// </summary>
        public static bool IsScheduleStatusStale(PinInfo pinInfo)
        {

            // With no schedule status there is never anything stale.
            if (pinInfo.ScheduleStatus is null)
                return false;

            switch (pinInfo.ScheduleStatus)
            {
                case ScheduleStatusType.OpenPost:
                    // Stale unless the last clock was an Out. After an Out it is stale only for a
                    // status check whose next check-in time has passed, and a null
                    // NextCheckInTimeUtc makes that comparison false.
                    return pinInfo.ClockLastTimeLocal is not null
                        && pinInfo.ClockLastType == ClockTypeEnum.Out
                            ? pinInfo.ClockLastIsStatusCheck && DateTime.UtcNow > pinInfo.NextCheckInTimeUtc
                            : true;
                case ScheduleStatusType.ClockedIn:
                    // Stale once any clock time is recorded or once the last clock was an In.
                    return pinInfo.ClockLastTimeLocal is not null || pinInfo.ClockLastType == ClockTypeEnum.In;
                case ScheduleStatusType.ClockedOut:
                    return pinInfo.ClockLastTimeLocal is not null || pinInfo.ClockLastType == ClockTypeEnum.Out;
                case ScheduleStatusType.Upcoming:
                case ScheduleStatusType.Canceled:
                case ScheduleStatusType.Tardy:
                    return pinInfo.ClockLastTimeLocal is not null;
                case ScheduleStatusType.MissedStatusCheck:
                    // Stale while the next check-in is still ahead, or when no next check-in time
                    // is known.
                    return pinInfo.NextCheckInTimeUtc is not null
                        ? DateTime.UtcNow < pinInfo.NextCheckInTimeUtc
                        : true;
                // Any other status is never stale.
                default:
                    return false;
            }
        }
    }
}
