/*
 * Broadcast video list with an id, a title and a URI for each video; its nested Video type is a
 * separate type from the one in the by-PIN response.
 */
namespace Qualavo.Mobile.Api.Contract.IvrBroadcast;

public class GetBroadcastVideosResponse : ModelStateResponse
{
    public List<Video> Videos { get; set; }

    public string ErrorMessage { get; set; }

    public class Video
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }
    }
}
