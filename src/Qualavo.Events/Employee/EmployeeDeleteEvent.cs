/*
 * Employee deletion marker with no members of its own.
 */
namespace Qualavo.Events.Employee;

public class EmployeeDeleteEvent : BaseEvent
{
}
