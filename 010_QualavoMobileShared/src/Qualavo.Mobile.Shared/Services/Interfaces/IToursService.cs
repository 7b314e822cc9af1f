using System;
using GuardTour.MAUI.Api.Client;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using Qualavo.GuardTours.Contract.GetAvailableToursAsList;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Mobile.Shared.Models.Tours;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Contract.Model;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Api.Client;
using AutomationVisitCheckpoint = Qualavo.GuardTours.Contract.Common.AutomationVisitCheckpoint;
using DTO = Qualavo.Mobile.Api.Contract.IvrWeb.GetDirectorInformationResponse.DTO;
using EVW = Qualavo.Mobile.Api.Contract.IvrWeb.GetDirectorInformationResponse.ExpectedVisitWindow;
using ExpectedVisitWindow = Qualavo.GuardTours.Contract.Common.ExpectedVisitWindow;
using Tour = Qualavo.GuardTours.Contract.Common.Tour;
using TourRoute = Qualavo.Mobile.Shared.Models.Tours.TourRoute;
using VisitCheckpoint = Qualavo.GuardTours.Contract.Common.VisitCheckpoint;
using VisitCheckpointMedia = Qualavo.GuardTours.Contract.Common.VisitCheckpointMedia;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IToursService
    {
        Task<bool> HasTours(bool forceReload = false);
        Task UpdateTour(Tour tour);
        
        void QueueTourImageUploads(TourRoute tourRoute);
        ExpectedTours GetMatchedExpectedTour(DateTime expectedTourDate, TourRoute tourRoute);
        Task<IList<TourAvailableV2>> GetAvailableToursAsync(bool forceReload = false);
        Task<IEnumerable<IGrouping<DateTime, TourAvailableV2>>> GetUpcomingToursAsync(bool forceReload = false);
        Task<IList<Tour>> GetToursAsync(bool forceReload = false);
    }
}
