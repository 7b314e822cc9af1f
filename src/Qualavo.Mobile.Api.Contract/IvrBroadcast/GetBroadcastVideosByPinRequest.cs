/*
 * Requests broadcast videos by a PIN string.
 */
namespace Qualavo.Mobile.Api.Contract.IvrBroadcast;

public class GetBroadcastVideosByPinRequest
{
    public string Pin { get; set; }
}
