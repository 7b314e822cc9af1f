/*
 * Provisioning details for a client: the auth, mobile, guard tour, S3 upload and WebSocket URLs,
 * plus the tenant, customer key, domain, company branding and flavor.
 */
namespace Qualavo.Mobile.Api.Contract.Provisioning;

public class GetProvisioningInfoResponse
{
    public string AuthUrl { get; set; }

    public string MobileBaseUrl { get; set; }

    public string GuardToursBaseUrl { get; set; }

    public string Tenant { get; set; }

    public string S3UploadUrl { get; set; }

    public string WebSocketUrl { get; set; }

    public string CompanyName { get; set; }

    public string LogoUrl { get; set; }

    public string CustomerKey { get; set; }

    public string Domain { get; set; }

    public string Flavor { get; set; }
}
