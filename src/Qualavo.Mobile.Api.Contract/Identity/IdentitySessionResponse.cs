/*
 * Returns a session id and a verification URL, plus the inherited error fields.
 */
namespace Qualavo.Mobile.Api.Contract.Identity;

public class IdentitySessionResponse : ModelStateResponse
{
    public string SessionId { get; set; }

    public string VerificationUrl { get; set; }
}
