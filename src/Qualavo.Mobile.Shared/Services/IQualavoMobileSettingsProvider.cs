/*
 * Reads and replaces the whole QualavoMobileSettings object from the API client library.
 */
using Qualavo.Mobile.Api.Client;

namespace Qualavo.Mobile.Shared.Services
{
    public interface IQualavoMobileSettingsProvider
    {
        QualavoMobileSettings GetSettings();
        void UpdateSettings(QualavoMobileSettings qualavoMobileSettings);
    }
}
