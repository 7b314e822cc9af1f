/*
 * The status of a post. Description attributes give the display text for some members.
 */
using System.ComponentModel;

namespace Qualavo.Mobile.Shared.Models;

public enum PostStatusEnum
{
  /// <summary>
  /// Undefined is the zero value, so a default or uninitialized field reads as Undefined.
  /// </summary>
  Undefined,
  [Description("Open Post")]
  OpenPost,
  [Description("Clocked Out")]
  ClockedOut,
  [Description("Missed Clock Out")]
  MissedClockOut,
  [Description("Early Clock Out")]
  EarlyClockOut,
  [Description("Missed Check In")]
  MissedCheckIn,
  Tardy,
  Upcoming,
  [Description("Checked In")]
  CheckedIn,
  [Description("Clocked In")]
  ClockedIn,
  [Description("Pending")]
  Pending,
  Incident
}
