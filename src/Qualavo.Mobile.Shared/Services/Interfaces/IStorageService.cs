using System;
using System.Collections.Generic;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    /// <summary>
    /// Local store for the guard's session state.
    /// </summary>
    public interface IStorageService
    {
        string GetAuthToken();
        void SetAuthToken(string authToken);
        Guid? GetWorkOrderToken();
        void SetWorkOrderToken(Guid? workOrderToken);
        DateTime? GetExpirationDate();
        void SetExpirationDate(DateTime? expirationDate);
        /// <summary>
        /// GuardInfoService parses this as an integer employee id and reads null as 0.
        /// </summary>
        string GetGuardPin();
        void SetGuardPin(string guardPin);
        bool GetIsEmployee();
        void SetIsEmployee(bool isEmployee);
        string GetCompanyDomain();
        void SetCompanyDomain(string companyDomain);
        int GetClientId();
        void SetClientId(int clientId);
        int GetClientLocationId();
        void SetClientLocationId(int clientLocationId);
        /// <summary>
        /// GuardInfoService treats 0 as no schedule. It also compares this value with the cached
        /// PIN info's schedule to decide whether to reload.
        /// </summary>
        int GetScheduleId();
        void SetScheduleId(int scheduleId);
        Guid? GetScheduleUuid();
        void SetScheduleUuid(Guid? scheduleUuid);
        
        event Action<Guid?> OnScheduleUuidChange;

        void SetSessionUuid(Guid? sessionUuid);
        event Action<Guid?> OnSessionUuidChange;
        /// <summary>
        /// On punches, a null value is sent as Guid.Empty.
        /// </summary>
        Guid? GetSessionUuid();
        void SetWorkOrderId(int workOrderId);
        int GetWorkOrderId();
        void SetCustomerId(int customerId);
        int GetCustomerId();
        void SetEmployeeScheduleId(int employeeScheduleId);
        int GetEmployeeScheduleId();
        void SetTakeoverId(int takeoverId);
        int GetTakeoverId();
        void SetEmployeeName(string employeeName);
        string GetEmployeeName();
        void StorePinInfo(PinInfo pinInfo);
        void ClearPinInfo();
        List<AcknowledgedBroadcast> GetCachedAcknowledgedBroadcasts();
        void AddAcknowledgedBroadcast(AcknowledgedBroadcast broadcast);
        bool ClearCachedAcknowledgedBroadcasts();
        void ClearCachedAcknowledgedBroadcast(AcknowledgedBroadcast broadcast);
        event Action CachedTourAdded;
        string GetFlavor();
        void SetFlavor(string flavor);
        void AcknowledgeAppVersionExpiration();
        DateTime GetAppVersionExpirationLastAcknowledged();
        DateTime? GetEndDateLocal();
        void SetQaEnv(string qaEnv);
        string GetQaEnv();
        void SetCustomerKey(string customerKey);
        string GetCustomerKey();

        /// <summary>
        /// Holds the last successful PIN info response. GuardInfoService never clears it when a
        /// fetch fails.
        /// </summary>
        GetPinInfoResponse PinInfoResponseCache { get; set; }
        /// <summary>
        /// Synchronous. GuardInfoService reads null as nothing stored for the client and then asks
        /// the API.
        /// </summary>
        GetIncidentTemplateResponse GetIncidentTemplateAsync(int clientId);
        void SetIncidentTemplate(GetIncidentTemplateResponse templateResponse);
        PinInfo GetPinInfo();
        
        void SaveIncidentDraft(IncidentDraft incidentDraft);
        IncidentDraft GetIncidentDraft();
        void SaveIncidentCategories(List<IncidentCategoryItem> incidentCategories);
        /// <summary>
        /// GuardInfoService uses this list only when offline.
        /// </summary>
        List<IncidentCategoryItem> GetGuardCategories();
        
        Action<int> DraftIncidentsCountUpdated { get; set; }
        
        Action<int> DraftVisitsCountUpdated { get; set; }
        void InitializeCounters();
        
        /// <summary>
        /// Begins a QA Session for the current guard.
        /// </summary>
        void StartQaSession();
        /// <summary>
        /// Returns whether there is a current QA session happening for the current guard.
        /// </summary>
        bool IsQaSessionActive();
        /// <summary>
        /// Returns the current environment with which a QA session is being run for a QA session for the current guard.
        /// </summary>
        QaSessionInfo GetQaSessionInfo();

        /// <summary>
        /// Ends QA session for the current guard.
        /// </summary>
        void EndQaSession();
        
        /// <summary>
        /// Returns whether a given QA session should skip required broadcasts.
        /// This only applies to QA sessions.
        /// </summary>
        bool IsQaSkippingRequiredBroadcasts();
        
        /// <summary>
        /// Toggles whether a given QA session should skip required broadcasts.
        /// This only applies to QA sessions.
        /// </summary>
        void ToggleSkipRequiredBroadcasts();
        
        void SaveManagerVisitDraft(ManagerVisit managerVisit);
        ManagerVisit GetManagerVisitDraft();

        DateTime? GetStartDateLocal();
    }
}
