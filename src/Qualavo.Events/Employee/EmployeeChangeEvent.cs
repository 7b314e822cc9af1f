namespace Qualavo.Events.Employee;

/// <summary>
/// Employee change marker adding nothing to BaseEvent's inherited fields.
/// </summary>
public class EmployeeChangeEvent : BaseEvent
{
}
