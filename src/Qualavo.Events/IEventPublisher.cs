/*
 * Contract for publishing a BaseEvent subtype together with a source string, returning a bool.
 */
namespace Qualavo.Events;

public interface IEventPublisher
{
    Task<bool> PublishEventAsync<T>(string source, T eventDetail, CancellationToken cancellationToken = default)
        where T : BaseEvent;
}
