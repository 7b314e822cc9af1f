/*
 * Keeps the app's session, assignment and draft state in MAUI Preferences, so values survive app
 * restarts, with one string key per value. Most setters remove the key when given null, whitespace
 * or zero, so the getter then returns its default: null, 0, false or DateTime.MinValue.
 * StorePinInfo and ClearPinInfo write or clear a whole PIN login's fields at once, and GetPinInfo
 * rebuilds a PinInfo from those keys. Lists, templates and drafts are stored as Newtonsoft JSON
 * strings and deserialized on each read. Saving a draft and changing the schedule or session Guid
 * notify listeners through the callbacks and events declared here.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualavo.Mobile.Services
{
    /// <summary>
    /// Holds no fields that mirror stored values, apart from PinInfoResponseCache, so every getter
    /// reads Preferences directly and sees the latest write.
    /// </summary>
    public class StorageService : IStorageService
    {
        /// <summary>
        /// These are plain delegate properties, not events: assigning with = replaces any handler
        /// already set. The int passed is 0 or 1, because only one incident draft and one visit
        /// draft can be stored.
        /// </summary>
        public Action<int> DraftIncidentsCountUpdated { get; set; }
        public Action<int> DraftVisitsCountUpdated { get; set; }

        /// <summary>
        /// These strings are the keys on disk, so changing a value leaves data saved under the old
        /// key unreachable.
        /// </summary>
        private const string AuthTokenKey = "AuthToken";
        private const string WorkOrderTokenKey = "WorkOrderToken";
        private const string WorkOrderIdKey = "WorkOrderId";
        private const string CustomerIdKey = "CustomerId";
        private const string GuardPinKey = "GuardPin";
        private const string IsEmployeeKey = "IsEmployee";
        private const string CompanyDomainKey = "CompanyDomain";
        public event System.Action CachedTourAdded;
        private const string ClientIdKey = "ClientId";
        private const string ClientLocationIdKey = "ClientLocationId";
        private const string ExpirationDateKey = "ExpirationDate";
        private const string ScheduleIdKey = "ScheduleId";
        private const string ScheduleUuidKey = "ScheduleUuid";
        private const string SessionUuidKey = "SessionUuid";
        private const string EndDateLocalKey = "EndDateLocal";
        private const string StartDateLocalKey = "StartDateLocal";
        private const string CachedAcknowledgedBroadcastsKey = "CachedAcknowledgedBroadcastsKey";
        private const string EmployeeNameKey = "EmployeeName";
        private const string AppVersionExpirationAcknowledgedDate = "AppVersionExpirationAcknowledgedDate";
        private const string FlavorKey = "Flavor";
        private const string QaEnvKey = "QaEnv";
        private const string CustomerKeyKey = "CustomerKey";
        private const string AddressLine2Key = "AddressLine2";
        private const string StreetAddressKey = "StreetAddressKey";
        private const string LocationAddressKey = "LocationAddress";
        private const string LocationNameKey = "LocationNameKey";
        private const string IncidentTemplateKeyFormat = "IncidentTemplate{0}{1}";
        private const string IncidentDraftKey = "IncidentDraft";
        private const string IncidentCategoriesKey = "IncidentCategories";
        private const string ManagerVisitDraftKey = "ManagerVisitDraft";
        private const string TakeoverKey = "TakeoverKey";
        /// <summary>
        /// nameof makes the stored key the text "EmployeeScheduleIdKey", so renaming the constant
        /// also changes the key.
        /// </summary>
        private const string EmployeeScheduleIdKey = nameof(EmployeeScheduleIdKey);
        private const string QaSessionKey = "QaSession";
        private const string QaSkipRequiredBroadcastsKey = "IsQaSkippingRequiredBroadcasts";

        /// <summary>
        /// Kept only in memory for the life of this instance; nothing here writes it to
        /// Preferences.
        /// </summary>
        public GetPinInfoResponse PinInfoResponseCache { get; set; }


        public StorageService()
        {


        }


        /// <summary>
        /// Sends the draft counts that match what is already stored, for example after a restart.
        /// Handlers must be assigned before this call, because null callbacks are skipped without
        /// error.
        /// </summary>
        public void InitializeCounters()
        {
            var incidentDraft = Preferences.Get(IncidentDraftKey, null);
            DraftIncidentsCountUpdated?.Invoke(!string.IsNullOrWhiteSpace(incidentDraft) ? 1 : 0);

            var managerVisitDraft = Preferences.Get(ManagerVisitDraftKey, null);
            DraftVisitsCountUpdated?.Invoke(!string.IsNullOrWhiteSpace(managerVisitDraft) ? 1 : 0);
        }


        public string GetAuthToken()
        {
            return Preferences.Get(AuthTokenKey, null);
        }

        public int GetClientId()
        {
            return Preferences.Get(ClientIdKey, 0);
        }

        public int GetClientLocationId()
        {
            return Preferences.Get(ClientLocationIdKey, 0);
        }

        public string GetCompanyDomain()
        {
            return Preferences.Get(CompanyDomainKey, null);
        }

        /// <summary>
        /// Dates are stored as text written with the current culture's format. An absent key or
        /// text that TryParse cannot read gives null instead of throwing.
        /// </summary>
        public DateTime? GetExpirationDate()
        {
            var stringDate = Preferences.Get(ExpirationDateKey, null);
            DateTime parsed;
            if(!DateTime.TryParse(stringDate, out parsed))
            {
                return null;
            }

            return parsed;
        }

        public string GetGuardPin()
        {
            return Preferences.Get(GuardPinKey, null);
        }

        public bool GetIsEmployee()
        {
            return Preferences.Get(IsEmployeeKey, false);
        }

        public int GetScheduleId()
        {
            return Preferences.Get(ScheduleIdKey, 0);
        }

        public DateTime? GetStartDateLocal()
        {
            var stringDate = Preferences.Get(StartDateLocalKey, null);
            DateTime parsed;
            if (!DateTime.TryParse(stringDate, out parsed))
            {
                return null;
            }

            return parsed;
        }

        public DateTime? GetEndDateLocal()
        {
            var stringDate = Preferences.Get(EndDateLocalKey, null);
            DateTime parsed;
            if(!DateTime.TryParse(stringDate, out parsed))
            {
                return null;
            }

            return parsed;
        }

        /// <summary>
        /// An absent or malformed Guid string gives null. SetWorkOrderToken removes the key when
        /// given null, so null here also means "never set or cleared".
        /// </summary>
        public Guid? GetWorkOrderToken()
        {
            var stringToken = Preferences.Get(WorkOrderTokenKey, null);
            Guid token;
            if(!Guid.TryParse(stringToken, out token))
            {
                return null;
            }

            return token;
        }

        /// <summary>
        /// Null or whitespace removes the key, so GetAuthToken returns null and never an empty
        /// token.
        /// </summary>
        public void SetAuthToken(string authToken)
        {
            if (string.IsNullOrWhiteSpace(authToken))
            {
                Preferences.Remove(AuthTokenKey);
            }
            else
            {
                Preferences.Set(AuthTokenKey, authToken);
            }
        }

        /// <summary>
        /// Writes 0 instead of removing the key. Reading back gives 0 either way, so "cleared" and
        /// "unset" look the same.
        /// </summary>
        public void SetClientId(int clientId)
        {
            Preferences.Set(ClientIdKey, clientId);
        }

        public void SetClientLocationId(int clientLocationId)
        {
            Preferences.Set(ClientLocationIdKey, clientLocationId);
        }

        public void SetCompanyDomain(string companyDomain)
        {
            if (string.IsNullOrWhiteSpace(companyDomain))
            {
                Preferences.Remove(CompanyDomainKey);
            }
            else
            {
                Preferences.Set(CompanyDomainKey, companyDomain);
            }
        }

        /// <summary>
        /// Zero removes the key, and GetScheduleId returns 0 when the key is absent, so storing 0
        /// and clearing have the same effect.
        /// </summary>
        public void SetScheduleId(int scheduleId)
        {
            if(scheduleId == 0)
            {
                Preferences.Remove(ScheduleIdKey);
            }
            else
            {
                Preferences.Set(ScheduleIdKey, scheduleId);
            }
        }
        public Guid? GetScheduleUuid()
        {
            var stringToken = Preferences.Get(ScheduleUuidKey, null);
            Guid token;
            if (!Guid.TryParse(stringToken, out token))
            {
                return null;
            }

            return token;
        }
        /// <summary>
        /// Stored as Guid text and read back through Guid.TryParse in GetScheduleUuid.
        /// </summary>
        public void SetScheduleUuid(Guid? scheduleUuid)
        {
            if (scheduleUuid == null)
            {
                Preferences.Remove(ScheduleUuidKey);
            }
            else
            {
                Preferences.Set(ScheduleUuidKey, scheduleUuid.ToString());
            }
            // Raised after the write on every call, including null and an unchanged value, so
            // handlers can read the new value back from storage.
            OnScheduleUuidChange?.Invoke(scheduleUuid);
        }
        public event System.Action<Guid?> OnScheduleUuidChange;

        public void SetSessionUuid(Guid? sessionUuid)
        {
            if (sessionUuid == null)
            {
                Preferences.Remove(SessionUuidKey);
            }
            else
            {
                Preferences.Set(SessionUuidKey, sessionUuid.ToString());
            }
            // As with the schedule Guid, handlers are notified after the write, including when the
            // value is cleared.
            OnSessionUuidChange?.Invoke(sessionUuid);
        }
        public event System.Action<Guid?> OnSessionUuidChange;


        public Guid? GetSessionUuid()
        {
            var stringToken = Preferences.Get(SessionUuidKey, null);
            Guid token;
            if (!Guid.TryParse(stringToken, out token))
            {
                return null;
            }

            return token;
        }
        public void SetWorkOrderId(int workOrderId)
        {
            if(workOrderId == 0)
            {
                Preferences.Remove(WorkOrderIdKey);
            }
            else
            {
                Preferences.Set(WorkOrderIdKey, workOrderId);
            }
        }

        public int GetWorkOrderId()
        {
            return Preferences.Get(WorkOrderIdKey, 0);
        }

        public void SetCustomerId(int customerId)
        {
            if(customerId == 0)
            {
                Preferences.Remove(CustomerIdKey);
            }
            else
            {
                Preferences.Set(CustomerIdKey, customerId);
            }
        }

        public int GetCustomerId()
        {
            return Preferences.Get(CustomerIdKey, 0);
        }

        /// <summary>
        /// Nullable ToString writes the date in the current culture's format. GetEndDateLocal
        /// parses it back with DateTime.TryParse, and text it cannot parse reads as null.
        /// </summary>
        public void SetEndDateLocal(DateTime? endDateLocal)
        {
            if(endDateLocal == null)
            {
                Preferences.Remove(EndDateLocalKey);
            }
            else
            {
                Preferences.Set(EndDateLocalKey, endDateLocal.ToString());
            }
        }
        /// <summary>
        /// Private: only StorePinInfo and ClearPinInfo change the start date.
        /// </summary>
        private void SetStartDateLocal(DateTime? startDateLocal)
        {
            if (startDateLocal == null)
            {
                Preferences.Remove(StartDateLocalKey);
            }
            else
            {
                Preferences.Set(StartDateLocalKey, startDateLocal.ToString());
            }
        }

        /// <summary>
        /// Null removes the key, so GetExpirationDate then returns null.
        /// </summary>
        public void SetExpirationDate(DateTime? expirationDate)
        {
            if (expirationDate == null)
            {
                Preferences.Remove(ExpirationDateKey);
            }
            else
            {
                Preferences.Set(ExpirationDateKey, expirationDate.Value.ToString());
            }
        }

        public void SetGuardPin(string guardPin)
        {
            if (string.IsNullOrWhiteSpace(guardPin))
            {
                Preferences.Remove(GuardPinKey);
            }
            else
            {
                Preferences.Set(GuardPinKey, guardPin);
            }
        }

        public void SetEmployeeScheduleId(int employeeScheduleId)
        {
            if (employeeScheduleId == 0)
            {
                Preferences.Remove(EmployeeScheduleIdKey);
            }
            else
            {
                Preferences.Set(EmployeeScheduleIdKey, employeeScheduleId);
            }
        }

        public int GetEmployeeScheduleId()
        {
            return Preferences.Get(EmployeeScheduleIdKey, 0);
        }

        public void SetTakeoverId(int takeoverId)
        {
            if (takeoverId == 0)
            {
                Preferences.Remove(TakeoverKey);
            }
            else
            {
                Preferences.Set(TakeoverKey, takeoverId);
            }
        }

        public int GetTakeoverId()
        {
            return Preferences.Get(TakeoverKey, 0);
        }

        /// <summary>
        /// Not touched by StorePinInfo or ClearPinInfo, yet GetPinInfo uses this flag to decide
        /// which PIN field gets the stored PIN.
        /// </summary>
        public void SetIsEmployee(bool isEmployee)
        {
            Preferences.Set(IsEmployeeKey, isEmployee);
        }

        public void SetWorkOrderToken(Guid? workOrderToken)
        {
            if (workOrderToken == null)
            {
                Preferences.Remove(WorkOrderTokenKey);
            }
            else
            {
                Preferences.Set(WorkOrderTokenKey, workOrderToken.ToString());
            }
        }

        /// <summary>
        /// Loads the stored JSON list, drops any entry with the same Id, appends the new one and
        /// writes the whole list back. For example, with stored Ids [A, B], adding a new B gives
        /// [A, B] holding the new B. Adding C gives [A, B, C].
        /// </summary>
        public void AddAcknowledgedBroadcast(AcknowledgedBroadcast broadcast)
        {
            List<AcknowledgedBroadcast> cachedAcknowledgedBroadcasts = null;
            var cachedBroadcastJson = Preferences.Get(CachedAcknowledgedBroadcastsKey, null);
            if (!string.IsNullOrWhiteSpace(cachedBroadcastJson))
            {
                cachedAcknowledgedBroadcasts = JsonConvert.DeserializeObject<List<AcknowledgedBroadcast>>(cachedBroadcastJson);
            }

            // A missing key, blank JSON or JSON that deserializes to null all start a fresh list.
            if (cachedAcknowledgedBroadcasts == null)
            {
                cachedAcknowledgedBroadcasts = new List<AcknowledgedBroadcast>();
            }
            else
            {
                //Remove old acknowledgement from a previous archive
                var prev = cachedAcknowledgedBroadcasts.FirstOrDefault(t => t.Id == broadcast.Id);
                // FirstOrDefault finds only the first match, so at most one earlier entry with
                // that Id is removed per call.
                if (prev != null)
                {
                    cachedAcknowledgedBroadcasts.Remove(prev);
                }
            }

            // The newest acknowledgement always goes at the end of the list.
            cachedAcknowledgedBroadcasts.Add(broadcast);
            Preferences.Set(CachedAcknowledgedBroadcastsKey, JsonConvert.SerializeObject(cachedAcknowledgedBroadcasts));
        }

        /// <summary>
        /// Returns an empty list, not null, when nothing is stored. Each call deserializes a new
        /// list, so changing it does not change storage.
        /// </summary>
        public List<AcknowledgedBroadcast> GetCachedAcknowledgedBroadcasts()
        {
            var cachedBroadcast = Preferences.Get(CachedAcknowledgedBroadcastsKey, null);
            if (string.IsNullOrWhiteSpace(cachedBroadcast))
            {
                return new List<AcknowledgedBroadcast>();
            }

            return JsonConvert.DeserializeObject<List<AcknowledgedBroadcast>>(cachedBroadcast);
        }


        /// <summary>
        /// Copies each PinInfo field to its own key through the matching setter, so the setters'
        /// null, whitespace and zero rules decide what is removed.
        /// </summary>
        public void StorePinInfo(PinInfo pinInfo)
        {
            // A WorkOrderToken that is not a valid Guid string is stored as absent instead of
            // being rejected.
            var hasWorkOrderToken = Guid.TryParse(pinInfo.WorkOrderToken, out Guid workOrderToken);
            SetEmployeeName(pinInfo.EmployeeName);
            SetClientId(pinInfo.ClientId);
            SetWorkOrderToken(hasWorkOrderToken ? workOrderToken : null);
            SetWorkOrderId(pinInfo.WorkOrderId);
            SetCustomerId(pinInfo.CustomerId);
            SetClientLocationId(pinInfo.LocationId);
            SetScheduleId(pinInfo.ScheduleId);
            SetStartDateLocal(pinInfo.StartDateLocal);
            SetEndDateLocal(pinInfo.EndDateLocal);
            SetLocationName(pinInfo.LocationName);
            SetStreetAddress(pinInfo.AddressLine1);
            SetAddressLine2(pinInfo.AddressLine2);
            // The schedule Guid is written before the session Guid. An OnScheduleUuidChange
            // handler that reads GetSessionUuid therefore still sees the previous session.
            SetScheduleUuid(pinInfo.ScheduleUuid);
            // The one Pin field goes into the single GuardPin key. GetPinInfo later decides, using
            // IsEmployee, whether it is a guard PIN or a work order PIN.
            SetGuardPin(pinInfo.Pin);
            SetLocationAddress(pinInfo.LocationAddress);
            SetSessionUuid(pinInfo.SessionUuid);
        }

        /// <summary>
        /// Passes null or zero to every setter StorePinInfo uses, which removes or zeroes each key.
        /// The schedule and session events fire with null. IsEmployee is left unchanged.
        /// </summary>
        public void ClearPinInfo()
        {
            SetEmployeeName(null);
            SetClientId(0);
            SetCustomerId(0);
            SetWorkOrderId(0);
            SetWorkOrderToken(null);
            SetClientLocationId(0);
            SetScheduleId(0);
            SetStartDateLocal(null);
            SetEndDateLocal(null);
            SetLocationName(null);
            SetStreetAddress(null);
            SetAddressLine2(null);
            SetScheduleUuid(null);
            SetGuardPin(null);
            SetLocationAddress(null);
            SetSessionUuid(null);
        }

        /// <summary>
        /// These four private setters call Preferences.Set directly, unlike the other string
        /// setters, which check for whitespace first.
        /// </summary>
        private void SetLocationAddress(string locationAddress)
        {
            Preferences.Set(LocationAddressKey, locationAddress);
        }

        private void SetAddressLine2(string addressLine2)
        {
            Preferences.Set(AddressLine2Key, addressLine2);
        }

        private void SetStreetAddress(string addressLine1)
        {
            Preferences.Set(StreetAddressKey, addressLine1);
        }

        private void SetLocationName(string locationName)
        {
            Preferences.Set(LocationNameKey, locationName);
        }

        /// <summary>
        /// Rebuilds a PinInfo from the separate keys. Missing values come back as null or 0,
        /// depending on each getter's default.
        /// </summary>
        public PinInfo GetPinInfo()
        {
            var employeeName = GetEmployeeName();
            var clientId = GetClientId();
            var workOrderToken = GetWorkOrderToken();
            var scheduleId = GetScheduleId();
            var startDateLocal = GetStartDateLocal();
            var endDateLocal = GetEndDateLocal();
            var locationName = GetLocationName();
            var streetAddressLine1 = GetStreetAddress();
            var streetAddressLine2 = GetAddressLine2();
            var locationAddress = GetLocationAddress();
            var sessionToken = GetSessionUuid();
            var isEmployee = GetIsEmployee();
            var pin = GetGuardPin();
            var customerId = GetCustomerId();
            var workOrderId = GetWorkOrderId();
            // The stored PIN goes into Pin when IsEmployee is true and into WorkOrderPin
            // otherwise. The other field is set to null.
            return new PinInfo
            {

                EmployeeName = employeeName,
                ClientId = clientId,
                WorkOrderToken = workOrderToken?.ToString(),
                WorkOrderId = workOrderId,
                CustomerId = customerId,
                ScheduleId = scheduleId,
                EndDateLocal = endDateLocal,
                LocationAddress = locationAddress,
                StartDateLocal = startDateLocal,
                LocationName = locationName,
                AddressLine1 = streetAddressLine1,
                AddressLine2 = streetAddressLine2,
                SessionUuid = sessionToken,
                IsEmployee = isEmployee,
                Pin = isEmployee ? pin : null,
                WorkOrderPin = isEmployee ? null : pin
            };

        }

        private string GetStreetAddress()
        {
            return Preferences.Get(StreetAddressKey, null);
        }

        private string GetAddressLine2()
        {
            return Preferences.Get(AddressLine2Key, null);
        }

        private string GetLocationName()
        {
            return Preferences.Get(LocationNameKey, null);
        }

        private string GetLocationAddress()
        {
            return Preferences.Get(LocationAddressKey, null);
        }

        /// <summary>
        /// Removes the whole list. The return value is always true.
        /// </summary>
        public bool ClearCachedAcknowledgedBroadcasts()
        {
            Preferences.Remove(CachedAcknowledgedBroadcastsKey);
            return true;
        }

        /// <summary>
        /// Reads the list, removes one entry through List.Remove, which compares using the type's
        /// own equality and removes only the first match, then writes the list back.
        /// </summary>
        public void ClearCachedAcknowledgedBroadcast(AcknowledgedBroadcast broadcast)
        {
            var cachedBroadcastJson = Preferences.Get(CachedAcknowledgedBroadcastsKey, null);
            // Only a missing key returns early. A blank stored string goes on to deserialization.
            if (cachedBroadcastJson == null)
            {
                return;
            }

            var cachedBroadcasts = JsonConvert.DeserializeObject<List<AcknowledgedBroadcast>>(cachedBroadcastJson);
            // If the JSON deserializes to null, the null-conditional call is skipped and the text
            // "null" is written back.
            cachedBroadcasts?.Remove(broadcast);
            Preferences.Set(CachedAcknowledgedBroadcastsKey, JsonConvert.SerializeObject(cachedBroadcasts));

        }

        public void SetEmployeeName(string employeeName)
        {
            if (string.IsNullOrWhiteSpace(employeeName))
            {
                Preferences.Remove(EmployeeNameKey);
            }
            else
            {
                Preferences.Set(EmployeeNameKey, employeeName);
            }
        }

        public string GetEmployeeName()
        {
            return Preferences.Get(EmployeeNameKey, null);
        }

        public void SetFlavor(string flavor)
        {
            if(string.IsNullOrWhiteSpace(flavor))
            {
                Preferences.Remove(FlavorKey);
            }
            else
            {
                Preferences.Set(FlavorKey, flavor);
            }
        }

        public string GetFlavor()
        {
            return Preferences.Get(FlavorKey, null);
        }

        /// <summary>
        /// The DateTime is stored as a native preference value, not as culture-formatted text like
        /// the other dates.
        /// </summary>
        public void AcknowledgeAppVersionExpiration()
        {
            Preferences.Set(AppVersionExpirationAcknowledgedDate, DateTime.Now);
        }

        /// <summary>
        /// DateTime.MinValue means the expiration notice has never been acknowledged.
        /// </summary>
        public DateTime GetAppVersionExpirationLastAcknowledged()
        {
            return Preferences.Get(AppVersionExpirationAcknowledgedDate, DateTime.MinValue);
        }

        public void SetCustomerKey(string customerKey)
        {
            if (string.IsNullOrWhiteSpace(customerKey))
            {
                Preferences.Remove(CustomerKeyKey);
            }
            else
            {
                Preferences.Set(CustomerKeyKey, customerKey);
            }
        }

        public string GetCustomerKey()
        {
            return Preferences.Get(CustomerKeyKey, null);
        }

        //QA methods
        public void SetQaEnv(string env)
        {
            if(string.IsNullOrWhiteSpace(env))
            {
                Preferences.Remove(QaEnvKey);
            }
            else
            {
                Preferences.Set(QaEnvKey, env);
            }
        }

        public string GetQaEnv()
        {
            return Preferences.Get(QaEnvKey, null);
        }

        /// <summary>
        /// Stores a new Guid and the local start time in one string, as "guid::time".
        /// GetQaSessionInfo splits the string back apart at the first "::".
        /// </summary>
        public void StartQaSession()
        {
            Preferences.Set(QaSessionKey, $"{Guid.NewGuid()}::{DateTime.Now}");
        }

        /// <summary>
        /// Whitespace counts as no session, while GetQaSessionInfo checks only for null.
        /// </summary>
        public bool IsQaSessionActive()
        {
            var sessionInfo = Preferences.Get(QaSessionKey, null);
            return !string.IsNullOrWhiteSpace(sessionInfo);
        }

        /// <summary>
        /// Returns null when no session is stored. Guid.Parse and DateTime.Parse throw if the
        /// stored text does not match the format StartQaSession writes.
        /// </summary>
        public QaSessionInfo GetQaSessionInfo()
        {
            var sessionInfo = Preferences.Get(QaSessionKey, null);
            if(sessionInfo == null)
            {
                return null;
            }

            // The first "::" is the separator, because Guid text contains only hyphens and times
            // use single colons. Everything after the two characters is the start time.
            var splitIndex = sessionInfo.IndexOf("::");
            var sessionId = Guid.Parse(sessionInfo.Substring(0, splitIndex));
            var sessionStartedStr = sessionInfo.Substring(splitIndex + 2);
            var sessionStartedDate = DateTime.Parse(sessionStartedStr);

            return new QaSessionInfo
            {
                SessionId = sessionId,
                SessionStartedDate = sessionStartedDate
            };
        }

        /// <summary>
        /// Clears the environment and skip-broadcasts flag together with the session, so a new
        /// session starts from default QA settings.
        /// </summary>
        public void EndQaSession()
        {
            Preferences.Remove(QaSessionKey);
            Preferences.Remove(QaEnvKey);
            Preferences.Remove(QaSkipRequiredBroadcastsKey);
        }
        public bool IsQaSkippingRequiredBroadcasts()
        {
            return Preferences.Get(QaSkipRequiredBroadcastsKey, false);
        }

        /// <summary>
        /// Reads, inverts and writes the flag. With the default false, the first toggle sets it to
        /// true.
        /// </summary>
        public void ToggleSkipRequiredBroadcasts()
        {
            var current = Preferences.Get(QaSkipRequiredBroadcastsKey, false);
            Preferences.Set(QaSkipRequiredBroadcastsKey, !current);
        }

        #region Incident methods
        /// <summary>
        /// Runs synchronously and returns null when no employee name is stored, no entry exists for
        /// the key, or the entry is blank.
        /// </summary>
        public GetIncidentTemplateResponse GetIncidentTemplateAsync(int clientId)
        {
            GetIncidentTemplateResponse cachedResponse = null;

            //All incident templates cache on client Id and unique employee name
            var employee = GetEmployeeName();
            // Without an employee name no key can be built, so the cache is not consulted.
            if (!string.IsNullOrWhiteSpace(employee))
            {
                // The key joins the prefix, the client id and the employee name with no separator.
                // Client 42 and employee "guard1" give "IncidentTemplate42guard1".
                var key = string.Format(IncidentTemplateKeyFormat, clientId, employee);
                var cachedIncidentStr = Preferences.Get(key, null);
                if (!string.IsNullOrWhiteSpace(cachedIncidentStr))
                {
                    cachedResponse = JsonConvert.DeserializeObject<GetIncidentTemplateResponse>(cachedIncidentStr);
                }
            }

            return cachedResponse;
        }

        /// <summary>
        /// The key uses the stored ClientId, not a parameter. A template saved here is found by
        /// GetIncidentTemplateAsync only when it is passed that same client id.
        /// </summary>
        public void SetIncidentTemplate(GetIncidentTemplateResponse templateResponse)
        {
            var employee = GetEmployeeName();
            var clientId = GetClientId();
            // With no stored employee name, the save or removal is skipped without notice.
            if (!string.IsNullOrWhiteSpace(employee))
            {
                var key = string.Format(IncidentTemplateKeyFormat, clientId, employee);
                if (templateResponse == null)
                {
                    Preferences.Remove(key);
                }
                else
                {
                    Preferences.Set(key, JsonConvert.SerializeObject(templateResponse));
                }
            }
        }

        /// <summary>
        /// Only one incident draft exists: saving replaces it, and null deletes it.
        /// </summary>
        public void SaveIncidentDraft(IncidentDraft incidentDraft)
        {
            if (incidentDraft == null)
            {
                Preferences.Remove(IncidentDraftKey);
            }
            else
            {
                // TypeNameHandling.Objects writes $type metadata so derived types inside the draft
                // survive the round trip. GetIncidentDraft must read with the same setting.
                Preferences.Set(IncidentDraftKey, JsonConvert.SerializeObject(incidentDraft, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects }));
            }

            //Refresh popup count on the drawer
            DraftIncidentsCountUpdated?.Invoke(incidentDraft != null ? 1 : 0);
        }

        /// <summary>
        /// A blank or missing draft gives null. The JSON is read with the same type-name setting it
        /// was written with.
        /// </summary>
        public IncidentDraft GetIncidentDraft()
        {
            var unsubmittedIncidentJson = Preferences.Get(IncidentDraftKey, null);
            if (string.IsNullOrWhiteSpace(unsubmittedIncidentJson))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<IncidentDraft>(unsubmittedIncidentJson, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
        }

        /// <summary>
        /// An empty list is treated like null and removes the key.
        /// </summary>
        public void SaveIncidentCategories(List<IncidentCategoryItem> incidentCategories)
        {
            // After an empty list is saved, GetGuardCategories returns null instead of an empty
            // list.
            if (incidentCategories == null || !incidentCategories.Any())
            {
                Preferences.Remove(IncidentCategoriesKey);
            }
            else
            {
                Preferences.Set(IncidentCategoriesKey, JsonConvert.SerializeObject(incidentCategories, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects }));
            }
        }

        /// <summary>
        /// Reads the list written by SaveIncidentCategories, using the same type-name setting, and
        /// returns null when nothing is stored.
        /// </summary>
        public List<IncidentCategoryItem> GetGuardCategories()
        {
            string categoriesJson = Preferences.Get(IncidentCategoriesKey, null);
            if (string.IsNullOrWhiteSpace(categoriesJson))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<List<IncidentCategoryItem>>(categoriesJson, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
        }


        #endregion

        #region Visits Counter Methods

        /// <summary>
        /// Single-slot draft like the incident draft: saving replaces it, null deletes it, and the
        /// visit counter is set to 1 or 0.
        /// </summary>
        public void SaveManagerVisitDraft(ManagerVisit managerVisit)
        {
            if (managerVisit == null)
            {
                Preferences.Remove(ManagerVisitDraftKey);
            }
            else
            {
                Preferences.Set(ManagerVisitDraftKey,
                    JsonConvert.SerializeObject(managerVisit,
                        new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects }));
            }

            //Refresh popup count on the drawer
            DraftVisitsCountUpdated?.Invoke(managerVisit != null ? 1 : 0);
        }

        /// <summary>
        /// Returns null for a missing or blank draft. Otherwise it deserializes with the type-name
        /// setting used by SaveManagerVisitDraft.
        /// </summary>
        public ManagerVisit GetManagerVisitDraft()
        {
            var unsubmittedVisitJson = Preferences.Get(ManagerVisitDraftKey, null);
            if (string.IsNullOrWhiteSpace(unsubmittedVisitJson))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<ManagerVisit>(unsubmittedVisitJson, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
        }


        #endregion
    }
}
