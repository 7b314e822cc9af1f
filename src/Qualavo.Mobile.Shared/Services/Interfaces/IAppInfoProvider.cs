/*
 * Feeds location updates in and reads log properties out.
 */
using Qualavo.Mobile.Api.Shared.Models;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IAppInfoProvider
    {
        void UpdateLocationData(LocationInfo locationInfo);
        LogProperties GetLogProperties();
    }
}
