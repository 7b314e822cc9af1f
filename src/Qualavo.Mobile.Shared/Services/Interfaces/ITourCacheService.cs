/*
 * Declares two caches. One holds unsynced tour route executions keyed by tour Guid, which can be
 * added, looked up, marked for removal, removed or cleared, alongside a separate legacy listing.
 * The other is in-memory tour data that accepts a tours-by-schedule response and exposes available
 * tours, executions and routes, and it can be cleared on its own. A settable active tour and
 * per-execution updates complete the contract.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Tour = Qualavo.GuardTours.Contract.Common.Tour;
using TourRoute = Qualavo.GuardTours.Contract.Common.TourRoute;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface ITourCacheService
    {
        bool IsUnsyncedTourRouteExecutionCached(Guid tourId);
        void AddUnsyncedTourRouteExecution(CachedTour tourRoute);
        void RemoveUnsyncedTourRouteExecution(Guid tourId);
        IEnumerable<CachedTour> GetUnsyncedTourRouteExecutions();
        IEnumerable<CachedTourRoute> GetLegacyUnsyncedTourRouteExecutions();
        CachedTour GetCachedUnsyncedTourRouteExecution(Guid tourId);
        void MarkUnsyncedTourRouteExecutionForRemoval(Guid tourId);
        /// <summary>
        /// Fully qualified because Tour in this file is aliased to the contract type.
        /// </summary>
        Qualavo.Mobile.Shared.Models.Tours.Tour ActiveTour { get; set; }
        void CacheToursByScheduleResponse(GetAvailableToursByScheduleResponseV2 response);
        void ClearCachedInMemoryTourData();
        void ClearUnsyncedTourRouteExecutions();
        IList<TourAvailableV2> GetCachedAvailableTours();
        IList<Tour> GetCachedTourExecutions();
        IList<TourRoute> GetCachedTourRoutes();
        void UpdateCachedTourExecution(Tour tour);
    }
}
