using Qualavo.Sdk;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Api.Contract.TenantLookup;

/// <summary>
/// Interface for tenant lookup operations in Enterprise.
/// </summary>
[ApiServiceGatewayIntegration(
    MicroserviceName = ApiServiceName.MobileApiGateway,
    Path = "/Api/Tenant/Lookup",
    StatusApiPath = "/Api/Status")]
public interface ITenantLookupService
{
    /// <summary>
    /// Gets tenant information for the specified request.
    /// </summary>
    /// <param name="request">The lookup request.</param>
    /// <returns>A task containing the lookup response.</returns>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Post,
        Action = "GetTenant")]
    Task<LookupResponse> GetTenantAsync(LookupRequest request);

    /// <summary>
    /// Looks up a tenant by PIN code and PIN type.
    /// </summary>
    /// <param name="request">The lookup by PIN request.</param>
    /// <returns>A task containing the lookup by PIN response.</returns>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Post,
        Action = "LookupByPin")]
    Task<LookupByPinResponse> LookupByPinAsync(LookupByPinRequest request);
}

/// <summary>
/// Specifies the type of PIN identifier.
/// </summary>
public enum PinType
{
    /// <summary>
    /// Employee PIN type.
    /// </summary>
    Employee = 0,

    /// <summary>
    /// Subcontractor PIN type.
    /// </summary>
    Subcontractor = 1
}
