/*
 * Carries a customer key, which is set through either the constructor or the setter.
 */
namespace Qualavo.Mobile.Api.Contract.TenantLookup;

public class LookupRequest
{
    public LookupRequest()
    {
    }

    public LookupRequest(string customerKey)
    {
        CustomerKey = customerKey;
    }

    public string CustomerKey { get; set; }
}
