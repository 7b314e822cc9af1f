/*
 * Covers tour queries and updates: whether tours exist, available tours, upcoming tours grouped by
 * DateTime key, and tour executions, each with an optional forceReload. It also updates a tour,
 * queues a route's image uploads and matches an expected tour to a date and route.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Contract.Model;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Api.Client;
using Tour = Qualavo.GuardTours.Contract.Common.Tour;
using TourRoute = Qualavo.Mobile.Shared.Models.Tours.TourRoute;
using ExpectedTours = Qualavo.GuardTours.Contract.Model.ExpectedTours;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IToursService
    {
        Task<bool> HasTours(bool forceReload = false);
        Task UpdateTour(Tour tour);
        
        /// <summary>
        /// TourRoute resolves through the alias to the app model type, not the contract type.
        /// </summary>
        void QueueTourImageUploads(TourRoute tourRoute);
        ExpectedTours GetMatchedExpectedTour(DateTime expectedTourDate, TourRoute tourRoute);
        Task<IList<TourAvailableV2>> GetAvailableToursAsync(bool forceReload = false);
        Task<IEnumerable<IGrouping<DateTime, TourAvailableV2>>> GetUpcomingToursAsync(bool forceReload = false);
        Task<IList<Tour>> GetToursAsync(bool forceReload = false);
    }
}
