/*
 * Carries provisioning data: mobile settings, company and domain fields, customer key, logo URL,
 * flavor, and the supported and deprecated version strings as sets.
 */
using System.Text.Json.Serialization;
using Qualavo.Mobile.Api.Versioning;

namespace Qualavo.Mobile.Api.Client.Models;

public class ProvisioningInfoResponse
{
    public QualavoMobileSettings Settings { get; set; }
    public string CompanyName { get; set; }
    public string Domain { get; set; }
    public string CustomerKey { get; set; }
    public string LogoUrl { get; set; }
    public string Flavor { get; set; }
    public HashSet<string> SupportedVersions { get; set; }
    public HashSet<string> DeprecatedVersions { get; set; }
}
