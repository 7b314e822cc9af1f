/*
 * Reports a whole-number percentage complete for the item identified by Uuid.
 */
namespace Qualavo.Mobile.Api.Contract.TrainingVideo;

public class UpdateTrainingVideoStatisticsRequest
{
    public Guid Uuid { get; set; }
    public int PercentageComplete { get; set; }
}
