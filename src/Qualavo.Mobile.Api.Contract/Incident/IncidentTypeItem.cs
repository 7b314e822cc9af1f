/*
 * One incident type, given as a numeric id and a display name.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class IncidentTypeItem
{
    public virtual int IncidentTypeId { get; set; }

    public virtual string IncidentType { get; set; }
}
