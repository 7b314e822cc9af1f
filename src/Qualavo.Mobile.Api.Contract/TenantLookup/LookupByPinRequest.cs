/*
 * Tenant lookup by PIN, with optional coordinates and a takeover PIN; PinType is required, and
 * Tenants and ExcludedCustomerKeys start as empty lists rather than null.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.TenantLookup;

public class LookupByPinRequest
{
    public double? Latitude { get; set; }

    public double? Longitude { get; set; }

    public string Pin { get; set; }

    /// <summary>
    /// Nullable so that [Required] rejects a PinType that was left out rather than accepting the
    /// enum default.
    /// </summary>
    [Required(ErrorMessage = "PinType is required.")]
    public PinType? PinType { get; set; }

    public string TakeoverPin { get; set; }

    public int EmployeeScheduleId { get; set; }

    public List<string> Tenants { get; set; } = new List<string>();

    public List<string> ExcludedCustomerKeys { get; set; } = new List<string>();
}
