/*
 * Pins the API versions that the mobile app reports, taking the guard tour version from its latest
 * value and the mobile version from its app version.
 */
using Qualavo.GuardTours.Versioning;
using Qualavo.Mobile.Api.Versioning;

namespace Qualavo.Mobile.Shared.Configuration;

public static class ApiConfiguration
{
  public static readonly QualavoGuardTourApiVersion GuardTourApiVersion = QualavoGuardTourApiVersion.LatestApiVersion;
  public static readonly QualavoMobileApiVersion MobileApiVersion = QualavoMobileApiVersion.MobileAppVersion;
}
