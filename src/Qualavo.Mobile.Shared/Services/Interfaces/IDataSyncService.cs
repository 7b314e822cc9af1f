/*
 * Syncs tour state: cached tours, or one tour route's completion, pause or progress with its start
 * date, plus a refresh; most calls take an isRetry flag defaulting to false.
 */
using System;
using System.Threading.Tasks;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IDataSyncService
    {
        Task SyncCachedTours(bool isRetry = false, bool shouldShowDialog = true);
        Task SyncCompleteTour(TourRoute tourRoute, DateTime startDate, bool isRetry = false);
        Task SyncPauseTour(TourRoute tourRoute, DateTime startDate, bool isRetry = false);
        Task SyncTourProgress(TourRoute tourRoute, DateTime startDate, bool showTasksProgressSaved = false, bool isRetry = false);
        Task RefreshTours();
    }
}
