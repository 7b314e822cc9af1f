/*
 * Keeps two kinds of tour data: a disk-backed list of tour executions not yet synced to the
 * server, and in-memory copies of the latest schedule response. The constructor loads the unsynced
 * list, plus a legacy list that is only read, from JSON files in the app data directory. Each add,
 * remove, mark or clear of the unsynced list rewrites its whole file. When a schedule response is
 * cached, any unsynced local copy whose TourId appears among the server's existing tours replaces
 * the server version, so local progress stays visible until it is synced.
 */
using System.Linq;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Serilog;
using TourRoute = Qualavo.GuardTours.Contract.Common.TourRoute;

namespace Qualavo.Mobile.Shared.Services
{
    public class TourCacheService : ITourCacheService
    {
        private readonly string _legacyUnsyncedTourExecutionsDiskCacheFilePath;
        private const string LegacyUnsyncedTourExecutionsDiskCacheFilename = "cached_tours.json";
        private readonly string _unsyncedTourExecutionsDiskCacheFilePath;
        private const string UnsyncedTourExecutionsDiskCacheFilename = "cached_tours_v2.json";
        public Models.Tours.Tour? ActiveTour { get; set; }
        /// <summary>
        /// Filled only at load from the legacy file and exposed through
        /// GetLegacyUnsyncedTourRouteExecutions; nothing here writes it back to disk.
        /// </summary>
        private List<CachedTourRoute> LegacyUnsyncedTourRouteExecutions { get; } = new();
        /// <summary>
        /// SaveCachedTours writes the full contents of this list to the v2 file.
        /// </summary>
        private List<CachedTour> UnsyncedTourRouteExecutions { get; } = new();
        /// <summary>
        /// These three hold the last schedule response and are replaced wholesale rather than
        /// edited, so a caller holding an old reference keeps the old list.
        /// </summary>
        private IList<TourAvailableV2> _cachedAvailableTours = new List<TourAvailableV2>();
        private IList<TourRoute> _cachedTourRoutes = new List<TourRoute>();
        private IList<Qualavo.GuardTours.Contract.Common.Tour> _cachedTourExecutions = new List<Qualavo.GuardTours.Contract.Common.Tour>();
        /// <summary>
        /// A non-null appDataDirectory replaces FileSystem.AppDataDirectory for both paths; loading
        /// runs synchronously here, so constructing the service reads from disk.
        /// </summary>
        public TourCacheService(string? appDataDirectory = null)
        {
            _legacyUnsyncedTourExecutionsDiskCacheFilePath = Path.Combine(appDataDirectory ?? FileSystem.AppDataDirectory,
                LegacyUnsyncedTourExecutionsDiskCacheFilename);
            _unsyncedTourExecutionsDiskCacheFilePath = Path.Combine(appDataDirectory ?? FileSystem.AppDataDirectory,
                UnsyncedTourExecutionsDiskCacheFilename);
            LoadUnsyncedTourExecutions();
        }

        private void LoadUnsyncedTourExecutions()
        {
            if (File.Exists(_legacyUnsyncedTourExecutionsDiskCacheFilePath))
            {
                // Invalid JSON, or the literal null (which deserializes to null and makes AddRange
                // throw ArgumentNullException), ends in the catch, which deletes the file so the
                // next start begins empty.
                try
                {
                    var cachedLegacyTours =
                        JsonConvert.DeserializeObject<List<CachedTourRoute>>(
                            File.ReadAllText(_legacyUnsyncedTourExecutionsDiskCacheFilePath));
                    LegacyUnsyncedTourRouteExecutions.AddRange(cachedLegacyTours);
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, "Failed to deserialize cached tours file. Deleting corrupt file.");
                    File.Delete(_legacyUnsyncedTourExecutionsDiskCacheFilePath);
                }

            }

            // Loaded independently of the legacy file, so a corrupt file of one kind does not stop
            // the other from loading.
            if (File.Exists(_unsyncedTourExecutionsDiskCacheFilePath))
            {
                try
                {
                    var cachedTours =
                        JsonConvert.DeserializeObject<List<CachedTour>>(
                            File.ReadAllText(_unsyncedTourExecutionsDiskCacheFilePath));
                    UnsyncedTourRouteExecutions.AddRange(cachedTours);
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, "Failed to deserialize cached tours file. Deleting corrupt file.");
                    File.Delete(_unsyncedTourExecutionsDiskCacheFilePath);
                }
            }
        }

        /// <summary>
        /// Exceptions from the write are not caught, so they reach the caller after the in-memory
        /// list has already changed.
        /// </summary>
        private void SaveCachedTours()
        {
            File.WriteAllText(_unsyncedTourExecutionsDiskCacheFilePath,
                JsonConvert.SerializeObject(UnsyncedTourRouteExecutions));
        }

        public void AddUnsyncedTourRouteExecution(CachedTour cachedTour)
        {
            // Replaces by TourId: the earlier entry is dropped and the new one appended at the
            // end, so list order follows the latest update.
            var existingCachedTour = UnsyncedTourRouteExecutions.FirstOrDefault(t => t.TourId == cachedTour.TourId);
            if (existingCachedTour != null)
            {
                UnsyncedTourRouteExecutions.Remove(existingCachedTour);
            }

            // Re-adding a tour clears an earlier soft-delete flag, even if the passed instance had
            // it set.
            cachedTour.MarkedForRemoval = false;
            UnsyncedTourRouteExecutions.Add(cachedTour);
            SaveCachedTours();
        }

        public void RemoveUnsyncedTourRouteExecution(Guid tourId)
        {
            var cachedTour = UnsyncedTourRouteExecutions.FirstOrDefault(t => t.TourId == tourId);
            if (cachedTour != null)
            {
                UnsyncedTourRouteExecutions.Remove(cachedTour);
                SaveCachedTours();
            }
        }

        /// <summary>
        /// Soft delete: the entry stays in the list and the file, is still returned by
        /// GetUnsyncedTourRouteExecutions and still counts for IsUnsyncedTourRouteExecutionCached
        /// until removed or cleared.
        /// </summary>
        public void MarkUnsyncedTourRouteExecutionForRemoval(Guid tourId)
        {
            var cachedTour = UnsyncedTourRouteExecutions.FirstOrDefault(t => t.TourId == tourId);
            if (cachedTour != null)
            {
                cachedTour.MarkedForRemoval = true;
                SaveCachedTours();
            }
        }

        public void ClearUnsyncedTourRouteExecutions()
        {
            UnsyncedTourRouteExecutions.Clear();
            SaveCachedTours();
        }

        /// <summary>
        /// Returns the live list, not a copy; adding or removing entries while a caller enumerates
        /// it makes List&lt;T&gt; throw InvalidOperationException.
        /// </summary>
        public IEnumerable<CachedTour> GetUnsyncedTourRouteExecutions()
        {
            return UnsyncedTourRouteExecutions;
        }

        public IEnumerable<CachedTourRoute> GetLegacyUnsyncedTourRouteExecutions()
        {
            return LegacyUnsyncedTourRouteExecutions;
        }

        public bool IsUnsyncedTourRouteExecutionCached(Guid tourId)
        {
            return UnsyncedTourRouteExecutions.Any(t => t.TourId == tourId);
        }

        public CachedTour? GetCachedUnsyncedTourRouteExecution(Guid tourId)
        {
            return UnsyncedTourRouteExecutions?.FirstOrDefault(t => t.TourId == tourId);
        }



        public IList<TourAvailableV2> GetCachedAvailableTours()
        {
            return _cachedAvailableTours;
        }
        public IList<Qualavo.GuardTours.Contract.Common.Tour> GetCachedTourExecutions()
        {
            return _cachedTourExecutions;
        }

        public IList<TourRoute> GetCachedTourRoutes()
        {
            return _cachedTourRoutes;
        }

        public void CacheToursByScheduleResponse(GetAvailableToursByScheduleResponseV2 response)
        {
            // A null response or null collections leave empty lists, so the three getters return
            // non-null lists.
            _cachedAvailableTours = response?.Tours ?? new List<TourAvailableV2>();
            _cachedTourExecutions = response?.ExistingTours ?? new List<Qualavo.GuardTours.Contract.Common.Tour>();
            _cachedTourRoutes = response?.TourRoutes ?? new List<TourRoute>();

            // Example: server existing tours A and B, unsynced cache holds B' and C; afterwards
            // executions are A then B' (moved to the end), and C is not added. Entries marked for
            // removal are overlaid too.
            foreach (var cachedTourRoute in UnsyncedTourRouteExecutions)
            {
                // SingleOrDefault throws InvalidOperationException if the response holds two tours
                // with the same TourId.
                var cachedTourInSchedule = _cachedTourExecutions.SingleOrDefault(t => t.TourId == cachedTourRoute.TourId);
                if (cachedTourInSchedule != null)
                {
                    UpdateCachedTourExecution(cachedTourRoute);
                }
            }
        }
        /// <summary>
        /// Resets only the schedule data; the disk-backed unsynced list is untouched.
        /// </summary>
        public void ClearCachedInMemoryTourData()
        {
            _cachedAvailableTours = new List<TourAvailableV2>() ;
            _cachedTourExecutions = new List<Qualavo.GuardTours.Contract.Common.Tour>();
            _cachedTourRoutes = new List<TourRoute>();
        }

        /// <summary>
        /// Changes only the in-memory schedule list and does not persist; a tour not already
        /// present is appended.
        /// </summary>
        public void UpdateCachedTourExecution(Qualavo.GuardTours.Contract.Common.Tour tour)
        {
            var existingTour = _cachedTourExecutions.SingleOrDefault(t => t.TourId == tour.TourId);
            if (existingTour != null)
            {
                _cachedTourExecutions.Remove(existingTour);
            }
            _cachedTourExecutions.Add(tour);
        }
    }


    /// <summary>
    /// Serialized to the v2 file with this flag, so a soft-deleted state survives a restart.
    /// </summary>
    public class CachedTour : Qualavo.GuardTours.Contract.Common.Tour
    {
        public bool MarkedForRemoval { get; set; }
    }
}
