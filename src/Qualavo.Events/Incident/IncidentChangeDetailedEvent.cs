/*
 * Full incident snapshot with numeric incident and schedule ids, work order details, people, local
 * dates, severity, file URLs and external integration targets.
 */
using Qualavo.Common.Enumerations;

namespace Qualavo.Events.Incident;

public class IncidentChangeDetailedEvent : BaseEvent
{
	public List<ExternalSystem> WorkOrderExternalIntegrations { get; set; } = new();

	/// <summary>
	/// The constructor body runs after BaseEvent is constructed, so it overwrites any Uuid the base
	/// assigned; an object initializer can still set Uuid afterwards.
	/// </summary>
	public IncidentChangeDetailedEvent()
	{
		Uuid = Guid.Empty;
	}

	public int IncidentId { get; set; }

	public int? ScheduleId { get; set; }

	public string? WorkOrderNumber { get; set; }
	public decimal? CostRecovery { get; set; }
	public string? CreateBy { get; set; }
	public DateTime? OccurredDateLocal { get; set; }
	public DateTime ReportedDateLocal { get; set; }
	public string? Description { get; set; }
	public string? EditedBy { get; set; }
	public string? ReportedBy { get; set; }
	public string? ReportedVia { get; set; }
	public string? PersonsInvolved { get; set; }
	public string? IncidentType { get; set; }
	/// <summary>
	/// No severity member is 0, so the default enum value is unnamed; because the property is
	/// nullable, null marks an unset level.
	/// </summary>
	public IncidentSeverityLevel? SeverityLevel { get; set; }
	public string? AudioFileUrl { get; set; }
	public List<string>? FileAttachmentUrls { get; set; }
	public string? CallerId { get; set; }
	public string? Details { get; set; }
	public bool PublishToExternalSystem { get; set; }
	public DateTime? EmailSentDateLocal { get; set; }

	public enum IncidentSeverityLevel
	{
		Low = 1,
		High = 4,
	}
}
