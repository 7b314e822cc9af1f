/*
 * Endpoints, tenant and API version for the client. All are required except ApiVersion and
 * WebSocketUrl.
 */
namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileSettings
{
    public string AuthUrl { get; set; }

    public string GuardToursBaseUrl { get; set; }

    public string MobileBaseUrl { get; set; }

    public string Tenant { get; set; }

    public string S3UploadUrl { get; set; }

    public string ApiVersion { get; set; }

    public string WebSocketUrl { get; set; }
}
