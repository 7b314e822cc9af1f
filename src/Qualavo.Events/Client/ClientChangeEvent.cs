/*
 * Client change notification carrying an optional Name on top of BaseEvent.
 */
namespace Qualavo.Events.Client;

public class ClientChangeEvent : BaseEvent
{
    public string? Name { get; set; }
}
