/*
 * Audio and video broadcasts for a mobile client; both lists start empty rather than null, so a
 * client can iterate them even when nothing was added.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetBroadcastMessagesForMobileResponse : ModelStateResponse
{
    public List<AudioBroadcastForMobile> AudioBroadcasts { get; set; } = new List<AudioBroadcastForMobile>();

    public List<VideoBroadcastForMobile> VideoBroadcasts { get; set; } = new List<VideoBroadcastForMobile>();

    /// <summary>
    /// Audio broadcasts carry their content as text in Message, whereas video broadcasts carry a
    /// Uri.
    /// </summary>
    public class AudioBroadcastForMobile
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }
    }

    public class VideoBroadcastForMobile
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }

        /// <summary>
        /// Required marks a mandatory video, and RequiredIntervalDays gives a whole number of days
        /// that goes with that flag.
        /// </summary>
        public bool Required { get; set; }

        public int RequiredIntervalDays { get; set; }
    }
}
