/*
 * Holds the base URL, tenant and API version for the guard tours client as plain mutable
 * properties, which QaSessionService rewrites when the environment changes.
 */
using Qualavo.GuardTours.Client;

namespace Qualavo.Mobile.Shared.Services;
public class GuardToursApiClientSettings : IGuardToursApiClientSettings
{
    public string BaseUrl { get; set; } = string.Empty;
    public string Tenant { get; set; } = string.Empty;
    public string ApiVersion { get; set; } = string.Empty;
}
