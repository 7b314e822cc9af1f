/*
 * Incident operations for an authenticated caller: list categories, create incidents or supervisor
 * visits, and read permissions.
 */
using Qualavo.ApiGateway.Auth;

namespace Qualavo.Mobile.Api.Contract.Incident;

public interface IIncidentService
{
    Task<GetIncidentCategoriesResponse> GetIncidentCategoriesAsync(AuthenticationToken authToken);

    Task<CreateIncidentResponse> CreateIncidentAsync(CreateIncidentRequest request, AuthenticationToken authToken);

    /// <summary>
    /// Unlike the other members, this one is synchronous and returns the permissions directly.
    /// </summary>
    IncidentPermissionsResponse GetIncidentPermissions(IncidentPermissionsRequest request, AuthenticationToken authToken);

    Task<CreateSupervisorVisitResponse> CreateSupervisorVisitAsync(CreateSupervisorVisitRequest request, AuthenticationToken authToken);
}
