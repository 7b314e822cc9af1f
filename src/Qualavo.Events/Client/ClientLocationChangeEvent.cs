/*
 * Client location change with an optional Name, which ClientLocationChangeDetailedEvent extends.
 */
namespace Qualavo.Events.Client;

public class ClientLocationChangeEvent : BaseEvent
{
    public string? Name { get; set; }
}
