/*
 * Identifies the route template to delete by its integer id.
 */
namespace Qualavo.GuardTours.Contract.DeleteTourRouteTemplate;

public class DeleteTourRouteTemplateRequest
{
    public int TemplateId { get; set; }
}
