/*
 * Incident report creation marker with no members beyond BaseEvent.
 */
namespace Qualavo.Events.Incident;

public class IncidentReportCreateEvent : BaseEvent
{
}
