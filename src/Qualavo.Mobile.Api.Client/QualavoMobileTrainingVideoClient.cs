/*
 * Records training-video sessions and statistics by posting requests as JSON through the injected
 * IQualavoMobileClient. The reply is requested as a string and then discarded.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Contract.TrainingVideo;
using Qualavo.Mobile.Api.Shared;

namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileTrainingVideoClient : IQualavoMobileTrainingVideoClient
{
    private readonly IQualavoMobileClient _restClient;

    public QualavoMobileTrainingVideoClient(IQualavoMobileClient restClient)
    {
        _restClient = restClient;
    }

    public async Task CreateTrainingVideoSession(CreateTrainingVideoSessionRequest request, AuthToken authToken)
    {
        // With QualavoMobileClient, the reply body is still deserialized as a JSON string before
        // being dropped, and a non-success status throws.
        await _restClient.RequestAsync<CreateTrainingVideoSessionRequest, string>(
            request, $"training-video/watch", HttpMethod.Post, RequestParameterType.JSON, authToken);
    }

    public async Task UpdateTrainingVideoStatistics(UpdateTrainingVideoStatisticsRequest request, AuthToken authToken)
    {
        // The Uuid goes in the route and also in the JSON body, since the whole request object is
        // posted.
        await _restClient.RequestAsync<UpdateTrainingVideoStatisticsRequest, string>(
            request, $"training-video/watch/{request.Uuid}", HttpMethod.Post, RequestParameterType.JSON, authToken);
    }
}
