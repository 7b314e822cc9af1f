/*
 * API incident file plus local fields; each instance gets its own new Guid Id.
 */
using Qualavo.Mobile.Api.Client.Models;

namespace Qualavo.Mobile.Shared.Models;

public class IncidentFileDto : IncidentFile
{
    public string? InternalId { get; set; }

    public string? ImageTagSrc { get; internal set; }

    public Guid Id { get; } = Guid.NewGuid();
}
