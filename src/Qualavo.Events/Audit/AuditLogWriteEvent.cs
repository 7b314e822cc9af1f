/*
 * Audit-log write record in which Application is a non-nullable string and CustomerId an int,
 * while Key, RequestId, RequestHash and Tenant may be null.
 */
namespace Qualavo.Events.Audit;

public class AuditLogWriteEvent : BaseEvent
{
	public string Application { get; set; }
	public int CustomerId { get; set; }
	public CategoryType Category { get; set; }
	public string? Key { get; set; }
	public string? RequestId { get; set; }
	public string? RequestHash { get; set; }
	public string? Tenant { get; set; }
}
