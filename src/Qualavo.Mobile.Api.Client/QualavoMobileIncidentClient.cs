/*
 * Passes incident calls to the injected IQualavoMobileClient over fixed routes. Creating an
 * incident and a supervisor visit posts the request as JSON and returns the deserialized reply;
 * categories are fetched with a parameterless GET. Every call carries the caller's AuthToken.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Shared;

namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileIncidentClient : IQualavoMobileIncidentClient
{
    private readonly IQualavoMobileClient _restClient;

    public QualavoMobileIncidentClient(IQualavoMobileClient restClient)
    {
        _restClient = restClient;
    }

    public async Task<CreateIncidentResponse> CreateIncidentAsync(CreateIncidentRequest request, AuthToken authToken)
    {
        // Because this is a POST, QualavoMobileClient sends the request as a JSON body and ignores
        // the JSON parameter type.
        return await _restClient.RequestAsync<CreateIncidentRequest, CreateIncidentResponse>(
             request, "Incident", HttpMethod.Post, RequestParameterType.JSON, authToken);
    }

    public async Task<GetIncidentCategoriesResponse> GetIncidentCategoriesAsync(AuthToken authToken)
    {
        // No request object, so the URL carries only api-version.
        return await _restClient.RequestAsync<GetIncidentCategoriesResponse>(
            "incident/categories",
            HttpMethod.Get, authToken);
    }

    public async Task<CreateSupervisorVisitResponse> CreateSupervisorVisitAsync(CreateSupervisorVisitRequest request, AuthToken authToken)
    {
        return await _restClient.RequestAsync<CreateSupervisorVisitRequest, CreateSupervisorVisitResponse>(
             request, "incident/supervisor-visit", HttpMethod.Post, RequestParameterType.JSON, authToken);
    }
}
