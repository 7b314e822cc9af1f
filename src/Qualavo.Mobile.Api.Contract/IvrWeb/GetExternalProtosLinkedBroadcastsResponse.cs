/*
 * Linked audio and video broadcasts; unlike the mobile broadcast response, these lists have no
 * initializer and stay null until they are assigned.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetExternalProtosLinkedBroadcastsResponse : ModelStateResponse
{
    public List<AudioBroadcastForMobile> AudioBroadcasts { get; set; }

    public List<VideoBroadcastForMobile> VideoBroadcasts { get; set; }

    /// <summary>
    /// These nested types share their names with those in GetBroadcastMessagesForMobileResponse but
    /// are distinct: the audio type has no Id and the video type has no Required flag.
    /// </summary>
    public class AudioBroadcastForMobile
    {
        public string Name { get; set; }

        public string Message { get; set; }
    }

    public class VideoBroadcastForMobile
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }

        public int RequiredIntervalDays { get; set; }
    }
}
