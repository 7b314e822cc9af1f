/*
 * Acknowledges several broadcasts at once, identified by name.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class AcknowledgeBroadcastsRequest
{
    public string[] Names { get; set; }
}
