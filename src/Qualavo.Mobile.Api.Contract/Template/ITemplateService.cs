using Qualavo.Sdk;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Api.Contract.Template;

/// <summary>
/// Defines the contract for template-related operations.
/// </summary>
[ApiServiceGatewayIntegration(
    MicroserviceName = ApiServiceName.MobileApiGateway,
    Path = "/Api/Mobile/Template",
    StatusApiPath = "/Api/Status")]
public interface ITemplateService
{
    /// <summary>
    /// Get the incident template for the specified customer.
    /// </summary>
    /// <param name="customerId">The customer identifier.</param>
    /// <param name="request">The request containing minimum version information.</param>
    /// <returns>A response containing whether an update is required and the template if available.</returns>
    [WebServiceMethod(
        HttpMethod = WebServiceMethodHttpMethod.Get,
        Action = "GetIncidentTemplate",
        UriQueryParamNames = "request.MinimumVersion")]
    Task<GetIncidentTemplateResponse> GetIncidentTemplateAsync(int customerId, GetIncidentTemplateRequest request);
}
