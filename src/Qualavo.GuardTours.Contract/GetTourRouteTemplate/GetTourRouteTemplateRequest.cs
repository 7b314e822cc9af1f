/*
 * Request identifying one route template by integer id.
 */
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.GetTourRouteTemplate;

public class GetTourRouteTemplateRequest
{
    public int TemplateId { get; set; }
}
