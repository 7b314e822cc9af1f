/*
 * Customer id, when one is found, and a logo for a domain.
 */
namespace Qualavo.Mobile.Api.Contract.IvrWeb;

public class GetDomainInfoResponse : ModelStateResponse
{
    public int? CustomerId { get; set; }

    public string Logo { get; set; }
}
