/*
 * The outcomes of a login, including the PIN takeover and GPS bounds cases.
 */
namespace Qualavo.Mobile.Shared.Models;

public enum LoginResultEnum
{
  Success,
  InvalidPin,
  InvalidPinTakeoverPossible,
  TakeoverSelect,
  MultipleSchedules,
  InvalidPinTakeoverFailed,
  InvalidPinTakeoverNoLongerPossible,
  GpsOutOfBounds
}
