/*
 * Extends the API video broadcast with an acknowledged flag computed locally.
 */
using Qualavo.Mobile.Api.Contract.IvrWeb;

namespace Qualavo.Mobile.Shared.Models;

public class VideoBroadcast : GetBroadcastMessagesForMobileResponse.VideoBroadcastForMobile
{
    public bool IsAcknowledged { get; set; }
}
