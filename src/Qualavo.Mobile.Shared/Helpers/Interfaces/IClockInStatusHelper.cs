/*
 * Lets callers ask, asynchronously, whether the user is currently clocked in.
 */
namespace Qualavo.Mobile.Shared.Helpers.Interfaces;

public interface IClockInStatusHelper
{
  Task<bool> CheckIfClockedIn();
}
