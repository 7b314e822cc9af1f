/*
 * Client that sent a request; MobileApp is 0 and is therefore also the enum default.
 */
namespace Qualavo.Mobile.Api.Contract.GpsPunch;

public enum SourceApplication
{
    MobileApp = 0,
    MobileWebApp = 1
}
