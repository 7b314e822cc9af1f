/*
 * Full snapshot of a schedule change: work order number, start and end in local and UTC form,
 * location, position, pay rate, assignment, visibility and cancellation, plus lists of
 * distribution lists, requirements and additional fees. It overrides Version to 1.1, so consumers
 * that read Version can tell this shape apart from events keeping the base 1.0. The nested classes
 * describe each fee and requirement, and the enums classify them.
 */
using Qualavo.Common.Enumerations;

namespace Qualavo.Events.Schedule;

public class ScheduleChangeDetailedEvent : BaseEvent
{
    public override string Version { get; } = "1.1";

    public string WorkOrderNumber { get; set; }
    public DateTime StartDateLocal { get; set; }
    public DateTime EndDateLocal { get; set; }
    public DateTime StartDateUtc { get; set; }
    public DateTime EndDateUtc { get; set; }
    public Guid ClientLocationUuid { get; set; }
    public string PositionName { get; set; }
    public decimal PayRate { get; set; }
    public string SiteInstructions { get; set; }
    public Guid? AssignedEmployeeUuid { get; set; }
    public bool? IsExternallyVisible { get; set; }
    public bool IsCanceled { get; set; }
    /// <summary>
    /// These collections start empty rather than null, though a producer can still assign null.
    /// </summary>
    public ICollection<Guid> DistributionListUuids { get; set; } = new List<Guid>();
    public ICollection<Requirement> Requirements { get; set; } = new List<Requirement>();
    public ICollection<AdditionalFee> AdditionalFees { get; set; } = new List<AdditionalFee>();

    public List<ExternalSystem> WorkOrderExternalIntegrations { get; set; } = new();

    public string CompanyName { get; set; }
    public string ContactPhone { get; set; }
    public string ContactEmail { get; set; }
    /// <summary>
    /// Nullable, so a missing strategy is distinguishable from every enum value.
    /// </summary>
    public AssignAttemptStrategy? AssignAttemptStrategy { get; set; }

    public class AdditionalFee
    {
        public string FeeType { get; set; }
        public decimal PayableRate { get; set; }
        public FeeRateCalculationType PayableRateCalculationType { get; set; }
        public bool AccruesTowardPercentageBasedFees { get; set; }
        public FeeTypeClassificationType? ClassificationType { get; set; }
        public FeeCadence Cadence { get; set; }
    }

    public class Requirement
    {
        public RequirementType RequirementType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Values combine bitwise: W2 | TenNinetyNine is 1 | 2 = 3, and All is 1 | 2 | 4 = 7, covering
    /// all three classifications.
    /// </summary>
    [Flags]
    public enum FeeTypeClassificationType
    {
        None = 0,
        W2 = 1 << 0,
        TenNinetyNine = 1 << 1,
        SubcontractorTenNinetyNine = 1 << 2,
        All = W2 | TenNinetyNine | SubcontractorTenNinetyNine
    }

    public enum FeeRateCalculationType
    {
        /// <summary>
        /// Unknown is 0, so an unset calculation type reads as Unknown.
        /// </summary>
        Unknown,
        Fixed,
        Percentage
    }

    public enum FeeCadence
    {
        /// <summary>
        /// Unknown is 0, so an unset cadence reads as Unknown.
        /// </summary>
        Unknown,
        Hourly,
        Daily,
        Weekly,
        Monthly
    }

    /// <summary>
    /// Backed by a byte, so any added value must stay within 0 to 255.
    /// </summary>
    public enum RequirementType : byte
    {
        None = 0,
        Job = 1,
        Equipment = 2
    }
}
