/*
 * Incident change identified by the int IncidentId; its constructor overwrites any Uuid that
 * BaseEvent assigned.
 */
namespace Qualavo.Events.Incident;

public class IncidentChangeEvent : BaseEvent
{
	public IncidentChangeEvent()
	{
		Uuid = Guid.Empty;
	}

	public int IncidentId { get; set; }
}
