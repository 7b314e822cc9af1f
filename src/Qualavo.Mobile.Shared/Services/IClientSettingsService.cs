/*
 * Sets up the mobile client for a company domain; the result may be null.
 */
using Qualavo.Mobile.Api.Client.Models;

namespace Qualavo.Mobile.Shared.Services;

public interface IClientSettingsService
{
  Task<ProvisioningInfoResponse?> SetupMobileClient(string companyDomain);
}
