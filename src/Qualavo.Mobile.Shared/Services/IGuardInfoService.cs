/*
 * Declares the guard-facing operations: clock-in, status check and clock-out, each given the
 * device location; incident and manager-visit submission; PIN, broadcast, template and post-order
 * lookups; and local draft storage for incidents and visits. PIN info changes are published
 * through a settable handler property rather than an event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services
{
    public interface IGuardInfoService
    {
        Task ClockIn(LocationInfo locationInfo);
        Task StatusCheck(LocationInfo locationInfo);
        Task ClockOut(LocationInfo locationInfo);

        Task<List<IncidentCategoryItem>> GetGuardCategories();
        Task<Dictionary<string, string>> SaveIncident(CreateIncidentRequest newIncident, IEnumerable<IncidentFileDto> incidentFiles);

        Task<string> SaveManagerVisit(ManagerVisit managerVisit);
        
        Task<PinInfo> GetPinInfoAsync(bool forceReload = false);
        Task<(IEnumerable<GetBroadcastMessagesForMobileResponse.AudioBroadcastForMobile> audioBroadcasts, IEnumerable<GetBroadcastMessagesForMobileResponse.VideoBroadcastForMobile> videoBroadcasts)> GetIncidentBroadcasts();
        Task<GetIncidentTemplateResponse> GetIncidentTemplate(int clientId);
        /// <summary>
        /// Because this is a plain property and not an event, assigning it replaces any handler
        /// already held instead of adding another.
        /// </summary>
        System.EventHandler<PinInfo> PinInfoChanged { get; set; }
        Task<(string siteInstructions, List<string> postOrders)> GetPostOrdersAsync(int workOrderId);
        void SaveIncidentDraft(IncidentDraft incidentDraft);
        IncidentDraft GetIncidentDraft();
        void SaveManagerVisitDraft(ManagerVisit managerVisit);
        ManagerVisit GetManagerVisitDraft();
    }
}
