/*
 * Paged post-order request for one work order, using the inherited Skip and Take.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetPostOrdersRequest : ApiCollectionEnumeratorRequestBase
{
    public int WorkOrderId { get; set; }
}
