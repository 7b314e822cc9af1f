using Qualavo.Mobile.Api.Client;

namespace Qualavo.Mobile.Shared.Services
{
    public class QualavoMobileSettingsProvider : IQualavoMobileSettingsProvider
    {

        /*
         * IMPORTANT - If you register QualavoMobileSettingsProvider as a singleton, 
         *             you must allow the object to update itself. Do not make the 
         *             the data read only.
         */ 

        private QualavoMobileSettings Instance { get; set;}
        public QualavoMobileSettingsProvider(QualavoMobileSettings settings)
        {
            Instance = settings; 
        }
        public QualavoMobileSettings GetSettings()
        {
            return Instance; 
        }

        /// <summary>
        /// This swaps the held reference rather than copying fields, so objects already returned by
        /// GetSettings are not updated.
        /// </summary>
        public void UpdateSettings(QualavoMobileSettings qualavoMobileSettings)
        {
            Instance = qualavoMobileSettings; 
        }
    }
}
