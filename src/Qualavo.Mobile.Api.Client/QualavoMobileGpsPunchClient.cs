/*
 * Sends a GPS punch for a mobile session by posting the request as JSON to a fixed route. No
 * response body is read, and any failure comes from the injected IQualavoMobileClient.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Contract.GpsPunch;

namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileGpsPunchClient : IQualavoMobileGpsPunchClient
{
    private readonly IQualavoMobileClient _restClient;

    public QualavoMobileGpsPunchClient(IQualavoMobileClient restClient)
    {
        _restClient = restClient;
    }

    /// <summary>
    /// Record Gps Punch for a Mobile Session
    /// </summary>
    public async Task MobileSessionPunchAsync(MobileSessionPunchRequest request, AuthToken authToken)
    {
        await _restClient.PostAsync(
            request,
            "Gps/MobileSessionPunch", authToken);
    }

}
