/*
 * Marks requests scoped to one client by its UUID.
 */
namespace Qualavo.GuardTours.Contract;

public interface IClientBasedRequest
{
    Guid ClientUuid {  get; set; }
}
