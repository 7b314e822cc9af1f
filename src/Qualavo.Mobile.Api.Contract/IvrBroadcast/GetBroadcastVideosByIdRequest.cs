/*
 * Requests broadcast videos by a 64-bit numeric id.
 */
namespace Qualavo.Mobile.Api.Contract.IvrBroadcast;

public class GetBroadcastVideosByIdRequest
{
    public long Id { get; set; }
}
