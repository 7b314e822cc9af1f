/*
 * Input for a punch eligibility check, with the same fields as the GPS punch request except the
 * session fields; validation requires coordinates and a clock type of 1 or 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.PunchEligibility;

public class PunchEligibilityRequest
{
    public string WorkOrderPin { get; set; }

    [Required]
    public double? Latitude { get; set; }

    [Required]
    public double? Longitude { get; set; }

    public double? GpsAccuracy { get; set; }

    public double? Altitude { get; set; }

    public bool IsStatusCheck { get; set; }

    [Range(minimum: 1, maximum: 2)]
    public ClockTypeEnum ClockType { get; set; }

    public enum ClockTypeEnum
    {
        In = 1,
        Out
    }

    /// <summary>
    /// Uses the SourceApplication enum from GpsPunch and defaults to MobileApp.
    /// </summary>
    public GpsPunch.SourceApplication? SourceApplication { get; set; } = GpsPunch.SourceApplication.MobileApp;
}
