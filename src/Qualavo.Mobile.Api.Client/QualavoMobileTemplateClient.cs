/*
 * Fetches the incident template for a client with a GET through the injected IQualavoMobileClient,
 * putting the client id in the route.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Api.Shared;

namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileTemplateClient : IQualavoMobileTemplateClient
{
    private readonly IQualavoMobileClient _restClient;

    public QualavoMobileTemplateClient(IQualavoMobileClient restClient)
    {
        _restClient = restClient;
    }

    public async Task<GetIncidentTemplateResponse> GetIncidentTemplateAsync(GetIncidentTemplateRequest request, AuthToken authToken)
    {
        return await _restClient.RequestAsync<GetIncidentTemplateRequest, GetIncidentTemplateResponse>(
             request, $"Templates/Incidents/{request.ClientId}",  HttpMethod.Get, RequestParameterType.QUERY, authToken);

    }
}
