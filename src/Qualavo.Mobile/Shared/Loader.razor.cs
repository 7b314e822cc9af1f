/*
 * Renders only the loading-circle image, with no parameters or state, wherever it is placed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Qualavo.Mobile.Shared
{
    public class Loader : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<img src=\"/images/loadingCircle.svg\">");
        }
    }
}
