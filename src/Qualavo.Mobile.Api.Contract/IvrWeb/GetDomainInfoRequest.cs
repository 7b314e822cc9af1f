namespace Qualavo.Mobile.Api.Contract.IvrWeb;

/// <summary>
/// Both fields are optional strings with no validation attribute.
/// </summary>
public class GetDomainInfoRequest
{
    /// <summary>
    /// Tenant delimited hostname
    /// </summary>
    public string HostName { get; set; }

    /// <summary>
    /// QUALAVO C# Api expects CustomerKey provided as a parameter
    /// </summary>
    public string CustomerKey { get; set; }
}
