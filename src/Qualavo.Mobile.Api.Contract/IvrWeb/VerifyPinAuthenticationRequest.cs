/*
 * Input for PIN authentication: location, domain and PIN, optional takeover details, client IP and
 * user agent, and the caller's authentication token.
 */
using Qualavo.ApiGateway.Auth;

namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class VerifyPinAuthenticationRequest
{
    public double? Latitude { get; set; }

    public double? Longitude { get; set; }

    public string Domain { get; set; }

    public string Pin { get; set; }

    /// <summary>
    /// Nullable, so a type that was left out stays null instead of taking the enum's zero value.
    /// </summary>
    public PinType? PinType { get; set; }

    public bool IsPossibleTakeover { get; set; }

    public string TakeoverPin { get; set; }

    public int? TakeoverId { get; set; }

    public int EmployeeScheduleId { get; set; }

    public Guid Uuid { get; set; }

    public string CustomerKey { get; set; }

    public string ClientIp { get; set; }

    public string HttpUserAgent { get; set; }

    public AuthenticationToken AuthToken { get; set; }
}
