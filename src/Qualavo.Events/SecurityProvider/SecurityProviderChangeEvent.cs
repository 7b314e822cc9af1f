/*
 * Base event fields plus the name of a changed security provider.
 */
namespace Qualavo.Events.SecurityProvider;

public class SecurityProviderChangeEvent : BaseEvent
{
    public string Name { get; set; }
}
