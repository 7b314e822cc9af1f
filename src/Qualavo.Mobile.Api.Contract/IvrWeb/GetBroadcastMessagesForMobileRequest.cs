/*
 * Asks for mobile broadcast messages for a given BroadcastTarget.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetBroadcastMessagesForMobileRequest
{
    public BroadcastTarget BroadcastTarget { get; set; }
}
