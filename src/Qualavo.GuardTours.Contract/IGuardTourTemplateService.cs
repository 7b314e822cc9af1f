/*
 * Template operations: create route templates, checkpoint templates and task templates, read one
 * or many route templates, and delete them. Listing and deleting take customer identifiers as
 * separate arguments beside the request.
 */
using Qualavo.GuardTours.Contract.CreateTaskTemplate;
using Qualavo.GuardTours.Contract.CreateTourRouteTemplate;
using Qualavo.GuardTours.Contract.DeleteTourRouteTemplate;
using Qualavo.GuardTours.Contract.GetTourRouteTemplate;
using Qualavo.GuardTours.Contract.GetTourRouteTemplates;

namespace Qualavo.GuardTours.Contract;

public interface IGuardTourTemplateService
{
    #region Template CRUDs
    Task<CreateTourRouteTemplateResponse> CreateTourRouteTemplateAsync(CreateTourRouteTemplateRequest request);
    Task CreateCheckpointTemplatesAsync(CreateCheckpointTemplatesRequest request);
    Task<CreateTaskTemplateResponse> CreateTaskTemplateAsync(CreateTaskTemplateRequest request);
    Task<GetTourRouteTemplateResponse> GetTourRouteTemplateAsync(GetTourRouteTemplateRequest request);
    /// <summary>
    /// customerId is required while customerUuid may be null.
    /// </summary>
    Task<GetTourRouteTemplatesResponse> GetTourRouteTemplatesAsync(int customerId, Guid? customerUuid, GetTourRouteTemplatesRequest request);

    /// <summary>
    /// The customer UUID is passed apart from the request, which holds only the integer template
    /// id.
    /// </summary>
    Task DeleteTourRouteTemplateAsync(Guid customerUuid, DeleteTourRouteTemplateRequest request);
    #endregion
}
