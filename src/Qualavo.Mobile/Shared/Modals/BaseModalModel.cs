/*
 * Base component giving modals a visibility flag and a close callback set by the parent.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Qualavo.Mobile.Shared.Modals;
public class BaseModalModel : ComponentBase
{
    [Parameter]
    public Boolean IsVisible { get; set; }

    [Parameter]
    public EventCallback OnClose { get; set; }
}
