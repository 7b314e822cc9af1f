/*
 * Handles authentication. Login takes longitude before latitude, but RefreshLogin takes latitude
 * first, so check the argument order.
 */
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services;

public interface IAuthenticationService
{
  bool IsAuthenticated();
  Task<LoginResult> Login(string customerKey, string pin, double longitude, double latitude, string companyDomain, int? employeeScheduleId, int? takeoverId, string takeoverPin);
  void LogOut();
  Task<bool> RefreshLogin(double latitude, double longitude);
}
