/*
 * The stages of a clocking attempt, from init through proximity to fatal or success.
 */
namespace Qualavo.Mobile.Shared.Models;

public enum ClockingStatusEnum
{
  Init,
  Clocking,
  Proximity,
  Fatal,
  Success
}
