/*
 * How a collapsible item expands: with arrows, skipped, or disabled.
 */
namespace Qualavo.Mobile.Shared.Models.Enums
{
  public enum ExpandType
  {
    Arrows,
    Skip,
    Disabled
  }
}
