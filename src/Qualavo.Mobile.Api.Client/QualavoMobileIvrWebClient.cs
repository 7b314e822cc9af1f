/*
 * Calls the ivr-web routes through the injected IQualavoMobileClient using the caller's AuthToken.
 * The PIN info call is a GET with no request object. The broadcast and post-order calls are GETs
 * whose request properties are flattened into the query string, with arrays repeated per element.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Shared;

namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileIvrWebClient : IQualavoMobileIvrWebClient
{
    private readonly IQualavoMobileClient _restClient;

    public QualavoMobileIvrWebClient(IQualavoMobileClient restClient)
    {
        _restClient = restClient;
    }

    public async Task<GetPinInfoResponse> GetPinInfoAsync(AuthToken authToken)
    {
        return await _restClient.RequestAsync<GetPinInfoResponse>(
            "ivr-web/pin-info",
            HttpMethod.Get, authToken);
    }

    public async Task<GetBroadcastMessagesForMobileResponse> GetBroadcastMessagesForMobileAsync(
        AuthToken authToken, GetBroadcastMessagesForMobileRequest request)
    {
        // With QualavoMobileClient, each property of the request becomes its own query parameter
        // after api-version.
        return await _restClient.RequestAsync<GetBroadcastMessagesForMobileRequest, GetBroadcastMessagesForMobileResponse>(
            request,
            "ivr-web/broadcasts",
            HttpMethod.Get, RequestParameterType.QUERY,
            authToken);
    }
    
    public async Task<GetPostOrdersResponse> GetPostOrdersAsync(AuthToken authToken, GetPostOrdersRequest request)
    {
        return await _restClient.RequestAsync<GetPostOrdersRequest, GetPostOrdersResponse>(
            request,
            "ivr-web/post-orders",
            HttpMethod.Get, RequestParameterType.QUERY,
            authToken);
    }
}
