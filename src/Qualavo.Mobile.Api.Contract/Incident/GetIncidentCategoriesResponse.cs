/*
 * List of incident categories, each carrying its own incident types.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class GetIncidentCategoriesResponse : ModelStateResponse
{
    public List<IncidentCategoryItem> Categories { get; set; }
}
