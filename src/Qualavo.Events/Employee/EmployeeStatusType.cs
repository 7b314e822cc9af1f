/*
 * Explicit status codes with a gap at 1 to 3, and Pending is 0.
 */
namespace Qualavo.Events.Employee;

public enum EmployeeStatusType
{
    Pending = 0,
    Suspended = 4,
    Active = 5,
    Inactive = 6,
    Terminated = 7
}
