/*
 * How a finished tour is classed: success, warning or Qa.
 */
namespace Qualavo.Mobile.Shared.Models.Enums
{
  public enum TourCompletionType
  {
    Success,
    Warning,
    Qa
  }
}
