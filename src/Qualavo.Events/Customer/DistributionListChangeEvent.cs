/*
 * Distribution list change notification carrying only the list Name.
 */
namespace Qualavo.Events.Customer;

public class DistributionListChangeEvent : BaseEvent
{
    public string Name { get; set; }
}
