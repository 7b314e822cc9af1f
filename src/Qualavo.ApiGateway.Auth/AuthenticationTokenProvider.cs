/*
 * Mutable holder for the current AuthenticationToken, which stays null until assigned.
 */
namespace Qualavo.ApiGateway.Auth;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public class AuthenticationTokenProvider : IAuthenticationTokenProvider
{
    public AuthenticationToken? Token { get; set; }
}
