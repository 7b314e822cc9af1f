/*
 * Clock-in or clock-out request from a mobile session, carrying GPS readings, session identifiers
 * and the application that sent it.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.GpsPunch;

public class MobileSessionPunchRequest
{
    public string WorkOrderPin { get; set; }

    /// <summary>
    /// Latitude and Longitude are nullable so that [Required] can reject a missing value; a plain
    /// double would default to 0 and pass validation.
    /// </summary>
    [Required]
    public double? Latitude { get; set; }

    [Required]
    public double? Longitude { get; set; }

    public double? GpsAccuracy { get; set; }

    public double? Altitude { get; set; }

    public bool IsStatusCheck { get; set; }

    /// <summary>
    /// Range accepts only 1 (In) and 2 (Out), so an unset ClockType, which holds 0, fails
    /// validation.
    /// </summary>
    [Range(minimum: 1, maximum: 2)]
    public ClockTypeEnum ClockType { get; set; }

    public List<string> SessionIds { get; set; }

    public Guid SessionUuid { get; set; }

    public enum ClockTypeEnum
    {
        In = 1,
        Out
    }

    /// <summary>
    /// Defaults to MobileApp when the client leaves it out.
    /// </summary>
    public SourceApplication? SourceApplication { get; set; } = GpsPunch.SourceApplication.MobileApp;
}
