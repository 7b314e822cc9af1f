/*
 * Renders one label-and-value row in a two-column grid, five columns for the bold Label and seven
 * for Content, with RowClass appended. When Content is null, empty or whitespace nothing renders,
 * so callers can pass optional fields unchecked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Qualavo.Mobile.Shared.Lists
{
    public class ShiftDetailRow : ComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public string Content { get; set; }
        [Parameter] public string RowClass { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Label is not checked; content without a label still renders an empty label cell.
            if (string.IsNullOrWhiteSpace(Content))
            {
                return;
            }

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "row " + RowClass);

            __builder.OpenElement(2, "label");
            __builder.AddAttribute(3, "class", "col-5 fw-bold pt-1");
            __builder.AddContent(4, Label);
            __builder.CloseElement();
            __builder.AddMarkupContent(5, "\r\n        ");

            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-7");
            __builder.OpenElement(8, "span");
            __builder.AddContent(9, Content);
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.CloseElement();
        }
    }
}
