/*
 * Reports the fee calculation status for a customer's work-order lineage; None, the 0 value, is
 * the default.
 */
namespace Qualavo.Events.Fee;

public class FeeCalculationChangeEvent : BaseEvent
{
	public Guid CustomerUuid { get; set; }
	public Guid WorkOrderLineageId { get; set; }
	public FeeCalculationStatus CalculationStatus { get; set; }

	public enum FeeCalculationStatus
	{
		None = 0,
		Queued = 1,
		Processed = 2,
	}
}
