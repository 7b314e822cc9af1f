/*
 * Adds a visibility flag and a close callback to the view-model base component for modals, with no
 * added behavior.
 */
using Qualavo.Mobile.Shared.ViewModels;
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Components;

public abstract class BaseVMModalComponent<T> : BaseVMComponent<T>
    where T : Qualavo.Mobile.Shared.ViewModels.BaseViewModel
{
    [Parameter]
    public bool IsVisible { get; set; }

    [Parameter]
    public EventCallback OnClose { get; set; }
}
