/*
 * Acknowledges one broadcast by id and name, and flags whether it is a video.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class AcknowledgeBroadcastRequest
{
    public string Id { get; set; }

    public string Name { get; set; }

    public bool IsVideo { get; set; }
}
