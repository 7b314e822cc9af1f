/*
 * The result of finalizing a tour: success, general failure, or tags still remaining.
 */
namespace Qualavo.Mobile.Shared.Models.Tours;

public enum TourFinalizationStatusEnum
{
  Success,
  GeneralFailure,
  TagsRemain
}
