/*
 * A schedule listed in LoginResult's takeover schedules: nullable times, an optional assigned
 * employee, and Grouping and Display strings.
 */
namespace Qualavo.Mobile.Shared.Models;

public class TakeoverSchedule
{
    public int Id { get; set; }
    public DateTime? StartDateLocal { get; set; }
    public DateTime? EndDateLocal { get; set; }
    public int? AssignedEmployeeId { get; set; }
    public string AssignedEmployeeFirstName { get; set; }
    public string AssignedEmployeeLastName { get; set; }
    public string Grouping { get; set; }
    public string Display { get; set; }
}
