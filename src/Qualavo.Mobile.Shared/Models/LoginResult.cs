/*
 * Outcome of a login: a status, the employee's schedules, takeover schedules and GPS info.
 */
namespace Qualavo.Mobile.Shared.Models;

public class LoginResult
{
    public LoginResultEnum Status { get; set; }
    public IEnumerable<EmployeeSchedule> EmployeeSchedules { get; set; }
    public IEnumerable<TakeoverSchedule> TakeoverSchedules { get; set; }
    public GpsInfo Gps { get; set; }
}
