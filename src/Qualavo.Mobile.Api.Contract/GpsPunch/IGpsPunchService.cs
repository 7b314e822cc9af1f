/*
 * Service contract that takes a mobile session punch request and the caller's authentication token
 * and returns a punch response asynchronously.
 */
using Qualavo.ApiGateway.Auth;

namespace Qualavo.Mobile.Api.Contract.GpsPunch;

public interface IGpsPunchService
{
    Task<MobileSessionPunchResponse> IvrMobileSessionPunchAsync(MobileSessionPunchRequest request, AuthenticationToken authToken);
}
