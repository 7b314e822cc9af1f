/*
 * Parameters for a component that shows one required EmployeeSchedule, reflects whether it is
 * selected, and reports selection through an int callback.
 */
using Qualavo.Mobile.Shared.Models;
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Authentication;

public partial class EmployeeScheduleComponent
{
    [Parameter]
    public EventCallback<int> ScheduleSelected { get; set; }
    [Parameter, EditorRequired]
    public EmployeeSchedule EmployeeSchedule{ get; set; }
    [Parameter]
    public bool IsSelected { get; set; }
}
