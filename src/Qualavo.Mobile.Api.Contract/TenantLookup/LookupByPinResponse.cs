/*
 * Lookup result: customer key and tenant name, distance and tolerance, whether a takeover is
 * possible, and an error message.
 */
namespace Qualavo.Mobile.Api.Contract.TenantLookup;

public class LookupByPinResponse
{
    public string CustomerKey { get; set; }

    public string TenantName { get; set; }

    public string ErrorMessage { get; set; }

    /// <summary>
    /// Read-only alias that returns TenantName, so the two values always match.
    /// </summary>
    [Obsolete("Use TenantName")]
    public string Tenant => TenantName;

    public double Distance { get; set; }

    public int GpsPunchToleranceMeters { get; set; }

    public bool EmployeeTakeoverPossible { get; set; }

    public string EmployeeTakeoverMessage { get; set; }
}
