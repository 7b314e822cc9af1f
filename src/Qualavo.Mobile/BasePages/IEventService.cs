namespace Qualavo.Mobile.BasePages;

/// <summary>
/// The app's event service that the Tours base page injects; the page calls none of its members.
/// </summary>
public interface IEventService
{
}
