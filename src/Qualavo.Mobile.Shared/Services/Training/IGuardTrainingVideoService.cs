/*
 * Opens a training video session, whose Guid may be null, and reports percent progress against it.
 */
using System;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services.Training
{
    public interface IGuardTrainingVideoService
    {
        Task<Guid?> CreateTrainingVideoSessionAsync(string workOrderPin, string videoTitle);
        Task UpdateVideoProgressAsync(Guid trainingSessionUuid, int percentageComplete);
    }
}
