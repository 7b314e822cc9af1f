/*
 * Incident sync payload for a job, holding names, a callback number, the persons involved, UTC
 * occurrence and report times, photo URLs and a description.
 */
using System;
using System.Collections.Generic;

namespace Qualavo.Events.Incident;

public class IncidentSyncEvent : BaseEvent
{
	public Guid JobUuid { get; set; }
	public string OfficerName { get; set; }
	public string ReportedBy { get; set; }
	public string CallbackNumber { get; set; }
	public string PersonsInvolved { get; set; }
	public DateTime OccurredDateUtc { get; set; }
	public DateTime ReportedDateUtc { get; set; }
	/// <summary>
	/// Not initialized, so it is null until assigned.
	/// </summary>
	public List<string> PhotoFileUrls { get; set; }
	public string Description { get; set; }
}
