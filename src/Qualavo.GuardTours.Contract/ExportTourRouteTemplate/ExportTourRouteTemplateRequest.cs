/*
 * Identifies the route template to export by its integer id.
 */
namespace Qualavo.GuardTours.Contract.ExportTourRouteTemplate;

public class ExportTourRouteTemplateRequest
{
    public int TemplateId { get; set; }
}
