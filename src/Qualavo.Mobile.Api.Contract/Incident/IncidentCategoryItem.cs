/*
 * Category id and name, together with the incident types it groups.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class IncidentCategoryItem
{
    public virtual int Id { get; set; }

    public virtual string Name { get; set; }

    public List<IncidentTypeItem> Types { get; set; }
}
