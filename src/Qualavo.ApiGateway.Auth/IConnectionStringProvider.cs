/*
 * Only the read-only connection string can be assigned through this interface.
 */
namespace Qualavo.ApiGateway.Auth;

public interface IConnectionStringProvider
{
    string ConnectionString { get; }
    string ConnectionStringReadOnly { get; set; }
}
