/*
 * Customer change marker with no members beyond those of BaseEvent.
 */
namespace Qualavo.Events.Customer;

public class CustomerChangeEvent : BaseEvent
{
}
