namespace Qualavo.Events.Schedule;

public class ScheduleCalculationChangeEvent : BaseEvent
{
    /// <summary>
    /// Nullable, unlike WorkOrderLineageId, which reads Guid.Empty when unset.
    /// </summary>
    public Guid? CustomerUuid { get; set; }
    public Guid WorkOrderLineageId { get; set; }
    public int ScheduleId { get; set; }
    public Intercompany IntercompanyType { get; set; }
    public ScheduleCalculationStatus CalculationStatus { get; set; }

    /// <summary>
    /// No explicit values, so None=0 is what an unset CalculationStatus reads. Reordering members
    /// renumbers the later ones.
    /// </summary>
    public enum ScheduleCalculationStatus
    {
        /// <summary>
        /// No calculation has run for this version.
        /// </summary>
        None,

        /// <summary>
        /// A calculation has been requested and is queued for this version.
        /// </summary>
        Queued,

        /// <summary>
        /// The calculation for this version is complete and all values are stable.
        /// </summary>
        Processed,

        /// <summary>
        /// The calculation for this version failed and will be put back in line to try again in the future.
        /// This could be because of an SQL Deadlock or some intermittent issue or because a calculation is still in flight as the version changes.
        /// If this is a chain problem, self healing will eventually fix it.
        /// </summary>
        Requeue
    }

    /// <summary>
    /// None is 0, so an event that never sets IntercompanyType reports None.
    /// </summary>
    public enum Intercompany
    {
        None,
        Source,
        Fulfilling
    }
}
