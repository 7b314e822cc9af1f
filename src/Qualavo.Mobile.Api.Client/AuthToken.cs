/*
 * Holds a bearer access token, its UTC expiry and an error message.
 */
namespace Qualavo.Mobile.Api.Client;

public class AuthToken
{
    public string AccessToken { get; set; }

    public DateTime? ExpiresAtUtc { get; set; }

    public string Error { get; set; }
}
