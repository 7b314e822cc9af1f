/*
 * Extends the API audio broadcast with an acknowledged flag, which BroadcastsService computes
 * locally.
 */
using Qualavo.Mobile.Api.Contract.IvrWeb;

namespace Qualavo.Mobile.Shared.Models;

public class AudioBroadcast : GetBroadcastMessagesForMobileResponse.AudioBroadcastForMobile
{
    public bool IsAcknowledged { get; set; }
}
