/*
 * Covariant on TModel, so IDataSerializer<Derived> serves where IDataSerializer<Base> is expected.
 */
namespace Qualavo.ApiGateway.Auth;

public interface IDataSerializer<out TModel>
{
    TModel Deserialize(byte[] data);
}
