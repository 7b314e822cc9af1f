namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetPostOrdersResponse : ApiCollection<GetPostOrdersResponse.ClientPostOrderListItem>
{
    public string SiteInstructions { get; set; }

    public class ClientPostOrderListItem
    {
        public int Id { get; set; }

        /// <summary>
        /// Subject line for this ClientPostOrderListItem.
        /// </summary>
        public string KeyName { get; set; }

        /// <summary>
        /// Text content for this ClientPostOrderListItem. MUST be HTML-encoded for XSS protection.
        /// </summary>
        public string KeyText { get; set; }

        /// <summary>
        /// Mobile friendly text content for this ClientPostOrderListItem.
        /// </summary>
        public string MobileKeyText { get; set; }
    }
}
