/*
 * The kinds of clocking action: clock in, clock out or check in.
 */
namespace Qualavo.Mobile.Shared.Models;

public enum ClockingTypeEnum
{
  ClockIn,
  ClockOut,
  CheckIn
}
