/*
 * Draws a map pin: the pin image and the PinLetter text sit in a span inside the same mapPin div.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Qualavo.Mobile.Shared
{
    public class MapPin : ComponentBase
    {
        [Parameter]
        public string? PinLetter { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mapPin");
            builder.AddMarkupContent(2, "<img class=\"gpsPin\" src=\"images/gpsPin.svg\">\r\n    ");
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "mapPinLetter");
            // A null PinLetter leaves the span empty, while the pin image still shows.
            builder.AddContent(5, PinLetter);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
