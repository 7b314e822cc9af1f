/*
 * Wraps caller-supplied content in a div with the anchor-bottom class. After the first render it
 * makes two JavaScript calls: loadScript for js/customEvents.js, then moveInput.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Qualavo.Mobile.Shared
{
    public class AnchoredContentBox : ComponentBase
    {
        [EditorRequired]
        [Parameter] public RenderFragment ChildContent { get; set; } = default!;
        [Inject] private IJSRuntime JsRuntime { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "anchor-bottom");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render makes the JS calls, so later re-renders do not reload the
            // script. The load is awaited, so moveInput runs only after loadScript has finished.
            if (firstRender)
            {
                await JsRuntime.InvokeVoidAsync("loadScript", "js/customEvents.js");
                await JsRuntime.InvokeVoidAsync("moveInput");
            }
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
