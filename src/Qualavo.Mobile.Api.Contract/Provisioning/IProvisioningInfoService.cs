/*
 * Declares the provisioning-info contract, routed through the mobile API gateway at
 * /Api/Tenant/Provisioning.
 */
using Qualavo.Sdk;

namespace Qualavo.Mobile.Api.Contract.Provisioning;

[ApiServiceGatewayIntegration(
    MicroserviceName = ApiServiceName.MobileApiGateway,
    Path = "/Api/Tenant/Provisioning",
    StatusApiPath = "/Api/Status")]
public interface IProvisioningInfoService
{
    /// <summary>
    /// Sent as a POST, and returns the response directly rather than as a Task.
    /// </summary>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Post,
        Action = "GetProvisioningInfo")]
    GetProvisioningInfoResponse GetProvisioningInfo(GetProvisioningInfoRequest request);
}
