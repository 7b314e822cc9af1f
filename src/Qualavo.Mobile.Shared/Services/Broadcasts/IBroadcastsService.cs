/*
 * Declares the broadcast contract: listing audio and video broadcasts, optionally only incomplete
 * ones, and recording or clearing acknowledgements by broadcast id.
 */
using System.Collections.Generic;
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services.Broadcasts
{
    public interface IBroadcastsService
    {
        (List<AudioBroadcast> audioBroadcasts, List<VideoBroadcast> videoBroadcasts) GetIncompleteBroadcasts();
        List<AudioBroadcast> GetAudioBroadcasts(bool incompleteOnly = false);
        List<VideoBroadcast> GetVideoBroadcasts(bool incompleteOnly = false);
        void ClearStaleAcknowledgements();
        void AcknowledgeBroadcast(string broadcastId);
    }
}
