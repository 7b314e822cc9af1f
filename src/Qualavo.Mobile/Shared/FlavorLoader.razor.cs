/*
 * Shows a Telerik loader only while IsBusy is true and renders nothing otherwise.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared
{
    public class FlavorLoader : ComponentBase
    {
        [Parameter] public bool IsBusy { get; set; }
        [Parameter] public string? Flavor { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!IsBusy) return;

            builder.OpenComponent<TelerikLoaderContainer>(0);
            // Flavor picks the CSS class: null or empty gives custom-loading-colors-protos, while
            // "blue" would give custom-loading-colors-blue.
            builder.AddAttribute(1, "Class", string.IsNullOrEmpty(Flavor) ? "custom-loading-colors-protos" : "custom-loading-colors-" + Flavor);
            builder.CloseComponent();
        }
    }
}
