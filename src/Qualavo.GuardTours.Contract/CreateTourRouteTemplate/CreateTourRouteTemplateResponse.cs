/*
 * Carries the version id of the created route template.
 */
namespace Qualavo.GuardTours.Contract.CreateTourRouteTemplate;

public class CreateTourRouteTemplateResponse
{
    public int TourRouteTemplateVersionId { get; set; }
}
