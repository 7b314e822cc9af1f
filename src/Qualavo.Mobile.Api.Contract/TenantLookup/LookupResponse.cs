/*
 * Carries a tenant name, which is set through either the constructor or the setter.
 */
namespace Qualavo.Mobile.Api.Contract.TenantLookup;

public class LookupResponse
{
    public LookupResponse()
    {
    }

    public LookupResponse(string tenantName)
    {
        TenantName = tenantName;
    }

    public string TenantName { get; set; }
}
