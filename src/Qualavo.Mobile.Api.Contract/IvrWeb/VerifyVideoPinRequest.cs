/*
 * Carries a single PIN string to be verified for video access.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class VerifyVideoPinRequest
{
    public string Pin { get; set; }
}
