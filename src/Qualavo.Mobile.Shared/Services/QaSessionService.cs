/*
 * Switches the app's backend environment for QA sessions and stores the choice. SetupQaSession
 * maps a name to a ServiceUrls prefix: "local" becomes the dev environment, "prod" becomes no
 * prefix, and any other name is used as is. Only when that prefix differs from the current one
 * does it reset ServiceUrls and copy the new base URLs into the shared settings objects.
 * ClearQaSession ends the stored session, then reapplies whatever name storage returns afterward.
 */
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.Services
{
    public class QaSessionService : IQaSessionService
    {
        /// <summary>
        /// These settings objects are changed in place rather than replaced, so anything holding
        /// the same instances sees the new URLs.
        /// </summary>
        private QualavoMobileSettings _qualavoMobileSettings;
        private IStorageService _storageService;
        private GuardToursApiClientSettings _qualavoGuardTourSettings;
        private IApiVersionService _apiVersionService;
        private ILogger<QaSessionService> _logger;
        public QaSessionService(QualavoMobileSettings qualavoMobileSettings, 
            IStorageService storageService,
            GuardToursApiClientSettings qualavoGuardTourSettings,
            IApiVersionService apiVersionService,
            ILogger<QaSessionService> logger)
        {
            _qualavoGuardTourSettings = qualavoGuardTourSettings;
            _storageService = storageService;
            _apiVersionService = apiVersionService;
            _qualavoMobileSettings = qualavoMobileSettings;
            _logger = logger;
        }

        public String GetCurrentQaSessionEnvironment()
        {
            return _storageService.GetQaEnv(); 
        }


        public bool IsQaSessionEnvironmentSet()
        {
            return !string.IsNullOrEmpty(_storageService.GetQaEnv()); 
        }

        public void SetupQaSession(string? envName = null)
        {
            // With no argument, the stored name is reapplied; after ClearQaSession, that is
            // whatever storage returns once the session has ended.
            if (envName == null)
            {
                envName = GetCurrentQaSessionEnvironment(); 
            }

            try
            {
                string? prefix = envName;
                // Example: "local" selects the dev prefix, "prod" selects null for production, and
                // a name such as "qa2" is used directly as the prefix.
                if (envName == "local")
                {
                    prefix = ServiceUrls.DevEnvironment;
                }
                else if (envName == "prod")
                {
                    prefix = null;
                }

                // When the environment is already active, the URLs are left alone and only the
                // name is stored again.
                if (prefix != ServiceUrls.GetEnvironment())
                {
                    _logger.LogInformation("QA Changing Environment. {Environment}", envName ?? "prod");
                    ServiceUrls.SetEnvironment(prefix);

                    _qualavoMobileSettings.MobileBaseUrl = ServiceUrls.MobileBaseUrl;
                    _qualavoMobileSettings.GuardToursBaseUrl = ServiceUrls.GuardTourBaseUrl; 
                    _qualavoGuardTourSettings.BaseUrl = ServiceUrls.GuardTourBaseUrl;
                }

                _storageService.SetQaEnv(envName);

            }
            catch (Exception ex)
            {
                // On failure the error is only logged, and the name may not have been stored.
                _logger.LogError(ex, "QaSessionService Error: {message}", ex.Message);
            }
           

        }


        public void ClearQaSession()
        {
            _storageService.EndQaSession();
            // Reapplies the environment from storage so the URLs follow the cleared state.
            SetupQaSession(); 
        }
    }
}
