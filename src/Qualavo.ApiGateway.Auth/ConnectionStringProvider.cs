/*
 * Settable connection-string holder whose two strings start empty rather than null, so unset
 * values read as empty.
 */
namespace Qualavo.ApiGateway.Auth;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public class ConnectionStringProvider : IConnectionStringProvider
{
    public string ConnectionString { get; set; } = string.Empty;
    public string ConnectionStringReadOnly { get; set; } = string.Empty;
}
