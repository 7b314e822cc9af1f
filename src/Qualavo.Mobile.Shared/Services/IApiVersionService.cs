/*
 * Reports guard and mobile API versions, deprecated app versions and the API and app expiration
 * dates.
 */
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services;

public interface IApiVersionService
{
  Task<VersionInfoResponse> GuardApiVersions();
  Task<VersionInfoResponse> MobileApiVersions();
  Task<DateTime?> GetNextApiExpirationDate();
  Task<DateTime?> GetGuardApiExpirationDate();
  Task<DateTime?> GetMobileApiExpirationDate();
  Task<Dictionary<string, DateOnly>> MobileAppDeprecatedVersions();
  Task<DateTime?> GetMobileAppExpirationDate();
}
