/*
 * Layout that renders each routed page's Body inside a TelerikRootComponent, so Telerik components
 * on the page render within that root.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared
{
    public class TelerikLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikRootComponent>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(2, Body);
            }));
            builder.CloseComponent();
        }
    }
}
