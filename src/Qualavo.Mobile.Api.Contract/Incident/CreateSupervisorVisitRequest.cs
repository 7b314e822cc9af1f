/*
 * Request to create a supervisor visit; DataAnnotations validation rejects it when the name, work
 * order token, location, description or callback number is missing.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.Incident;

public class CreateSupervisorVisitRequest
{
    [Required(ErrorMessage = "Name is required.")]
    public string Name { get; set; }

    [Required]
    public string WorkOrderToken { get; set; }

    /// <summary>
    /// Nullable so that [Required] catches a location id that was left out instead of accepting 0.
    /// </summary>
    [Required]
    public int? ClientLocationId { get; set; }

    [Required(ErrorMessage = "Description is required.")]
    public string Text { get; set; }

    [Required(ErrorMessage = "Callback Number is required.")]
    public string CallbackNumber { get; set; }

    public int? EmployeeId { get; set; }

    /// <summary>
    /// Schedule for which the Incident was created.
    /// </summary>
    public int? ScheduleId { get; set; }
}
