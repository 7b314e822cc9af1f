/*
 * Contract for a holder of the current token, readable and replaceable by callers.
 */
using Microsoft.AspNetCore.Http;

namespace Qualavo.ApiGateway.Auth;

public interface IAuthenticationTokenProvider
{
    AuthenticationToken? Token { get; set; }
}
