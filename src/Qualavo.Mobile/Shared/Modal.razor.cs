/*
 * Code-behind for a modal whose backdrop click only invokes the parent's OnClose callback, leaving
 * closing to the parent.
 */
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Shared;

public partial class Modal : ComponentBase
{
   [EditorRequired, Parameter] public RenderFragment ChildContent { get; set; }

   [Parameter] public EventCallback OnClose { get; set; }

   private async Task BackdropClick()
   {
      await OnClose.InvokeAsync();
   }
}
