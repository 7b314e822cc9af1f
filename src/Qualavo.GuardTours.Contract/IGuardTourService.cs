/*
 * Service contract for tour routes, tours, tour route template validation, tour lists by schedule
 * and task image upload URLs. Each operation is asynchronous and takes a single request object.
 * Several operations exist in parallel versions: SaveTourAsync, SaveTourAsyncV2 and
 * SaveTourAsyncV3, and GetTour alongside GetTourV2.
 */
using Qualavo.GuardTours.Contract.ArchiveTourRoute;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Contract.GetTour;
using Qualavo.GuardTours.Contract.GetTourListBySchedules;
using Qualavo.GuardTours.Contract.GetTourRoute;
using Qualavo.GuardTours.Contract.GetTourTaskImageUploadUrls;
using Qualavo.GuardTours.Contract.GetToursBySchedule;
using Qualavo.GuardTours.Contract.SaveTour;
using Qualavo.GuardTours.Contract.UpdateTourRoute;
using Qualavo.GuardTours.Contract.ValidateTourRouteTemplate;
using System.ComponentModel;

namespace Qualavo.GuardTours.Contract;

/// <summary>
/// The Description attribute tags the interface with a Lambda function name.
/// </summary>
[Description("LambdaFunction:QualavoGuardTours")]
public interface IGuardTourService
{
    #region Tour Route CRUD
    Task<GetTourRouteResponse> GetTourRouteAsync(GetTourRouteRequest request);
    Task UpdateTourRouteAsync(UpdateTourRouteRequest request);
    Task ArchiveTourRouteAsync(ArchiveTourRouteRequest request);
    #endregion

    #region Tour CRUD
    Task<GetToursByScheduleResponse> GetToursByScheduleAsync(GetToursByScheduleRequest request);
    /// <summary>
    /// The V1 and V2 saves share SaveTourRequest; only SaveTourAsyncV3 takes SaveTourRequestV2.
    /// </summary>
    Task SaveTourAsyncV2(SaveTourRequest request);
    Task SaveTourAsync(SaveTourRequest request);
    #region V1 Methods
    Task<GetTourResponse> GetTour(GetTourRequest request);
    Task<GetAvailableToursByScheduleResponse> GetAvailableToursByScheduleAsync(GetAvailableToursByScheduleRequest request);
    #endregion
    #endregion

    #region V2 Methods
    Task<GetAvailableToursByScheduleResponseV2> GetAvailableToursByScheduleAsyncV2(GetAvailableToursByScheduleRequest request);
    #endregion
    #region Tour Route Template CRUD
    Task ValidateTourRouteTemplateAsync(ValidateTourRouteTemplateRequest request);
    #endregion

    /// <summary>
    /// The request type comes from the GetToursBySchedule namespace, while the response type comes
    /// from GetTourListBySchedules.
    /// </summary>
    Task<GetTourListBySchedulesResponse> GetTourListBySchedulesAsync(GetToursBySchedule.GetTourListBySchedulesRequest request);

    #region Tour Upload Images
    Task<GetTourTaskImageUploadUrlsResponse> GetTourTaskImageUploadUrls(GetTourTaskImageUploadUrlsRequest request);
    #endregion

    #region beta Methods
    Task SaveTourAsyncV3(SaveTourRequestV2 request);
    /// <summary>
    /// Takes the same GetTourRequest as GetTour but returns GetTourResponseV2.
    /// </summary>
    Task<GetTourResponseV2> GetTourV2(GetTourRequest request);
    #endregion
}
