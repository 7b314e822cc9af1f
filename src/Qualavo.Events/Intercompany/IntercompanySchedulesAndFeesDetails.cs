/*
 * Schedule and fee costing data grouped into three top-level lists: schedules, vendor fee costings
 * and employee fee costings. Each Schedule nests its punches, one accounting record, its
 * schedule-level costings and its employee schedules. Each employee schedule in turn nests its own
 * accounting record and costings. Every list starts empty, but the single accounting objects start
 * null. The enums used by these records are declared here as nested types, and several of them are
 * backed by byte.
 */
namespace Qualavo.Events.Intercompany;

public class IntercompanySchedulesAndFeesDetails
{
    public List<Schedule> Schedules { get; set; } = new();
    public List<VendorFeeCosting> VendorFeeCostings { get; set; } = new();
    public List<EmployeeFeeCosting> EmployeeFeeCostings { get; set; } = new();

    /// <summary>
    /// Unknown is 0, and ScheduleCosting and EmployeeScheduleCosting hold this category as
    /// nullable, so null and Unknown are distinct states; the byte backing limits values to 0
    /// through 255.
    /// </summary>
    public enum CostingCategoryType : byte
    {
        Unknown = 0,
        MinimumHours = 1,
        DoubleOvertime = 2,
        AdditionalMinutes = 3,
        MealBreak = 4,
        RestBreak = 5,
        MealBreakTaken = 6
    }

    /// <summary>
    /// RateType is non-nullable on the costings, so an unset costing reads as Standard (0).
    /// </summary>
    public enum CostingRateType : byte
    {
        Standard = 0,
        Holiday = 1,
        Overtime = 2,
        HolidayOvertime = 3
    }

    public enum FeeCostingType : byte
    {
        Unknown = 0,
        Billable = 1,
        Payable = 2
    }

    /// <summary>
    /// Flag values combine, so Standard | Overtime is 1 + 4 = 5, all three together are 7, and None
    /// is 0.
    /// </summary>
    [Flags]
    public enum FeeRateType : byte
    {
        None = 0,
        Standard = 1,
        Holiday = 2,
        Overtime = 4
    }

    /// <summary>
    /// Only In and Out exist here, and status checks are marked by SchedulePunch.IsStatusCheck
    /// instead; Punch.PunchType, by contrast, has StatusCheck = 3.
    /// </summary>
    public enum PunchType
    {
        In = 1,
        Out = 2
    }

    /// <summary>
    /// Uses the same names and values 1 to 5 as Punch.PunchMethod but is a separate type, so
    /// converting between them needs a cast.
    /// </summary>
    public enum SchedulePunchMethod
    {
        Automated = 1,
        Ivr = 2,
        Manual = 3,
        Split = 4,
        OffDutyMobile = 5
    }

    /// <summary>
    /// Tardy is 0, so a default-valued status reads as Tardy rather than Undetermined.
    /// </summary>
    public enum ScheduleStatusType
    {
        Tardy = 0,
        ClockedIn = 1,
        EarlyClockOut = 2,
        MissedClockOut = 3,
        Upcoming = 4,
        Canceled = 5,
        Undetermined = 6,
        MissedStatusCheck = 7,
        ClockedOut = 8,
        OpenPost = 9,
        SecurityProviderReplaced = 10
    }

    public class Schedule
    {
        public Guid Uuid { get; set; }
        public List<SchedulePunch> SchedulePunches { get; set; } = new();
        public DateTime StartDateUtc { get; set; }
        public DateTime EndDateUtc { get; set; }
        public int? WeekNumber { get; set; }
        public int? WeekShiftNumber { get; set; }
        public decimal? GeneratedScheduledTotalHours { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned, unlike the lists beside it.
        /// </summary>
        public ScheduleAccounting ScheduleAccounting { get; set; }
        public List<ScheduleCosting> ScheduleCostings { get; set; } = new();
        public List<EmployeeSchedule> EmployeeSchedules { get; set; } = new();
    }

    /// <summary>
    /// Minutes are whole ints and rates are decimals; the record holds billable and payable rates,
    /// and receivable minutes alongside payable minutes.
    /// </summary>
    public class ScheduleCosting
    {
        public int AdditionalMinutes { get; set; }
        public decimal BillableRate { get; set; }
        public CostingCategoryType? Category { get; set; }
        public bool IsCustomPayable { get; set; }
        public bool IsCustomReceivable { get; set; }
        public int PayableMinutes { get; set; }
        public decimal PayableRate { get; set; }
        public int PunchedMinutes { get; set; }
        public CostingRateType RateType { get; set; }
        public int ReceivableMinutes { get; set; }
        public DateTime StartDateLocal { get; set; }
        public int UnpaidBreakMinutes { get; set; }
        public int ScheduledMinutes { get; set; }
    }

    public class EmployeeSchedule
    {
        public DateTime EndDateUtc { get; set; }
        public DateTime StartDateUtc { get; set; }
        /// <summary>
        /// Also null until assigned, while EmployeeScheduleCostings starts empty.
        /// </summary>
        public EmployeeScheduleAccounting EmployeeScheduleAccounting { get; set; }
        public List<EmployeeScheduleCosting> EmployeeScheduleCostings { get; set; } = new();
    }

    public class EmployeeScheduleAccounting
    {
        public decimal PayableRate { get; set; }
        public decimal ScheduledTotalHours { get; set; }
        public decimal PayableExtraAmount { get; set; }
        public bool IsOvertimeBillable { get; set; }
        public decimal PreapprovedTotalHours { get; set; }
        public int UnpaidBreakMinutes { get; set; }
    }

    /// <summary>
    /// Has the same shape as ScheduleCosting without BillableRate, IsCustomReceivable and
    /// ReceivableMinutes, so it keeps only the payable fields.
    /// </summary>
    public class EmployeeScheduleCosting
    {
        public int AdditionalMinutes { get; set; }
        public CostingCategoryType? Category { get; set; }
        public bool IsCustomPayable { get; set; }
        public int PayableMinutes { get; set; }
        public decimal PayableRate { get; set; }
        public int PunchedMinutes { get; set; }
        public CostingRateType RateType { get; set; }
        public DateTime StartDateLocal { get; set; }
        public int UnpaidBreakMinutes { get; set; }
        public int ScheduledMinutes { get; set; }
    }

    /// <summary>
    /// VendorFeeCosting and EmployeeFeeCosting have identical fields in a different order;
    /// SourceHours, SourceRate, Taxable and RateTypes are nullable, so they may be absent.
    /// </summary>
    public class VendorFeeCosting
    {
        public decimal Amount { get; set; }
        public FeeCostingType CostingType { get; set; }
        public DateTime InvoiceableOnUtc { get; set; }
        public decimal? SourceHours { get; set; }
        public decimal? SourceRate { get; set; }
        public string Name { get; set; }
        public bool? Taxable { get; set; }
        /// <summary>
        /// RateTypes is a nullable FeeRateType flag set, so null is a different state from None
        /// (0).
        /// </summary>
        public FeeRateType? RateTypes { get; set; }
    }

    public class EmployeeFeeCosting
    {
        public decimal Amount { get; set; }
        public FeeCostingType CostingType { get; set; }
        public DateTime InvoiceableOnUtc { get; set; }
        public string Name { get; set; }
        public decimal? SourceHours { get; set; }
        public decimal? SourceRate { get; set; }
        public bool? Taxable { get; set; }
        public FeeRateType? RateTypes { get; set; }
    }

    public class ScheduleAccounting
    {
        public decimal BillableRate { get; set; }
        public decimal PayableRate { get; set; }
        public decimal ScheduledTotalHours { get; set; }
        public decimal BillableExtraAmount { get; set; }
        public decimal PayableExtraAmount { get; set; }
        public decimal PreapprovedTotalHours { get; set; }
        public int UnpaidBreakMinutes { get; set; }
    }

    public class SchedulePunch
    {
        /// <summary>
        /// The punch time and every coordinate are nullable, so a punch can exist without a time or
        /// a GPS fix.
        /// </summary>
        public DateTime? PunchTimeUtc { get; set; }
        public double? Altitude { get; set; }
        public double? GpsAccuracy { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public SchedulePunchMethod Method { get; set; }
        public PunchType Type { get; set; }
        public string CallerId { get; set; }
        public string OtherInfo { get; set; }
        public bool IsStatusCheck { get; set; }
    }
}
