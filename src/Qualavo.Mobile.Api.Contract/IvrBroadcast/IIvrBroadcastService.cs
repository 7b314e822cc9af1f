/*
 * Declares a contract, exposed through the mobile API gateway at /Api/Mobile/IvrBroadcast, for
 * fetching broadcast videos either by an id or by a PIN, with both calls sent as asynchronous GET
 * actions.
 */
using Qualavo.Sdk;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Api.Contract.IvrBroadcast;

[ApiServiceGatewayIntegration(
    MicroserviceName = ApiServiceName.MobileApiGateway,
    Path = "/Api/Mobile/IvrBroadcast",
    StatusApiPath = "/Api/Status")]
public interface IIvrBroadcastService
{
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Get,
        Action = "GetBroadcastVideosById")]
    Task<GetBroadcastVideosResponse> GetBroadcastVideosByIdAsync(GetBroadcastVideosByIdRequest request);

    /// <summary>
    /// The PIN lookup returns its own response type, unlike the id lookup's
    /// GetBroadcastVideosResponse.
    /// </summary>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Get,
        Action = "GetBroadcastVideosByPin")]
    Task<GetBroadcastVideosByPinResponse> GetBroadcastVideosByPinAsync(GetBroadcastVideosByPinRequest request);
}
