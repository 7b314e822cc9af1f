/*
 * Pick-list lookups scoped by customer or client: the first takes an int client id, the next two
 * take an int customer id, and the rest take a customer id plus a client UUID.
 */
using Qualavo.GuardTours.Contract.PickList;

namespace Qualavo.GuardTours.Contract;

public interface IPickListService
{
    #region Template PickLists
    Task<GetClientLocationPickListResponse> GetClientLocationPickListAsync(int clientId);
    Task<GetClientPickListResponse> GetClientPickListAsync(int customerId);
    Task<GetClientWithIdPickListResponse> GetClientWithIdsPickListAsync(int customerId);
    /// <summary>
    /// locationUuid is optional and may be passed as null.
    /// </summary>
    Task<GetTourTemplatePickListResponse> GetTourTemplatePickListAsync(int customerId, Guid clientUuid, Guid? locationUuid, bool includeDeleted);
    Task<GetClientCheckpointPickListResponse> GetClientCheckpointPickListAsync(int customerId, Guid clientUuid);
    Task<GetTaskTemplatePickListResponse> GetTaskTemplatePickListAsync(int customerId, Guid clientUuid);
    #endregion
}
