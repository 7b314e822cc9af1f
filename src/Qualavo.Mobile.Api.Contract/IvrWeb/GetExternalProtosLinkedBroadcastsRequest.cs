/*
 * Requests linked broadcasts by a work order stem string.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetExternalProtosLinkedBroadcastsRequest
{
    public string WorkOrderStem { get; set; }
}
