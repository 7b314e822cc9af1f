/*
 * One scheduled shift for an employee, with local start and end times and the location's name,
 * position and postal address; LoginResult carries a list of these.
 */
namespace Qualavo.Mobile.Shared.Models;

public class EmployeeSchedule
{
    public int EmployeeScheduleId { get; set; }
    public int ScheduleId { get; set; }
    public DateTime StartDateLocal { get; set; }
    public DateTime EndDateLocal { get; set; }
    public string LocationName { get; set; }
    public string PositionName { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string StateAbbreviation { get; set; }
    public string PostalCode { get; set; }
}
