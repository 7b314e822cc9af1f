using Qualavo.Sdk;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Api.Contract.TrainingVideo;

/// <summary>
/// Contract for training video service operations
/// </summary>
[ApiServiceGatewayIntegration(
    MicroserviceName = ApiServiceName.MobileApiGateway,
    Path = "/Api/Mobile/TrainingVideo",
    StatusApiPath = "/Api/Status")]
public interface ITrainingVideoService
{
    /// <summary>
    /// Creates or updates a training video session for a mobile user
    /// </summary>
    /// <param name="request">Training video session request containing session details</param>
    /// <returns>True if the session was created or updated successfully, false otherwise</returns>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Post,
        Action = "CreateTrainingVideoSession")]
    Task<bool> CreateTrainingVideoSession(CreateTrainingVideoSessionRequest request);

    /// <summary>
    /// Updates training video statistics for a mobile user session
    /// </summary>
    /// <param name="request">Update request containing session identifier and statistics to update</param>
    /// <returns>True if the update was successful, false otherwise</returns>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Post,
        Action = "UpdateTrainingVideoStatistics")]
    Task<bool> UpdateTrainingVideoStatistics(UpdateTrainingVideoStatisticsRequest request);
}
