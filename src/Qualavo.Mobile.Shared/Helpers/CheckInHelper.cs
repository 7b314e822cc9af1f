using Qualavo.Mobile.Shared.Models;
using System;
using System.Linq;

namespace Qualavo.Mobile.Shared.Helpers
{
    public static class CheckInHelper
    {
        /// <summary>
        /// Checks if the post status has a check-in that is due within the next five minutes.
        /// </summary>
        /// <param name="currentStatus">The current status of the post.</param>
        /// <param name="nextCheckIn">The next check-in time in UTC.</param>
        /// <returns>True if there is a check-in due before five minutes from now, false otherwise.</returns>
        public static bool HasCheckIn(PostStatusEnum currentStatus, DateTime? nextCheckIn)
        {
            var statusesWithCheckIn = new[]
            {
            PostStatusEnum.CheckedIn,
            PostStatusEnum.ClockedIn,
            PostStatusEnum.MissedCheckIn
        };

            // A null nextCheckIn makes the lifted comparison false. Times already past also pass,
            // so an overdue check-in still returns true.
            return statusesWithCheckIn.Contains(currentStatus) && nextCheckIn < DateTime.UtcNow.AddMinutes(5);
        }
    }
}
