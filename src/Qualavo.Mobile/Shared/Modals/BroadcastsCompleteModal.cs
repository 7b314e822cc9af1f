/*
 * Renders a fixed-width modal Telerik window telling the user that every item on the list is done,
 * with a rocket image, a close icon and an Ok button. The icon and the button both call the
 * inherited OnClose. The window's visibility follows the inherited IsVisible. The class has no
 * state or parameters of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class BroadcastsCompleteModal : BaseModalModel
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Modal", true);
        // The 361px window width matches the max-width set on the inner container at sequence 7,
        // so the content cannot grow wider than the window.
        builder.AddComponentParameter(2, "Width", "361px");
        builder.AddComponentParameter(3, "Visible", IsVisible);
        builder.AddAttribute(4, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "containerPage");
        builder.AddAttribute(7, "style", "max-width: 361px;");

        builder.OpenElement(8, "div");

        builder.OpenElement(9, "div");
        builder.OpenElement(10, "img");
        builder.AddAttribute(11, "class", "float-end");
        builder.AddAttribute(12, "src", "/images/times.svg");
        builder.AddAttribute(13, "style", "height: 20px;");
        // The method group is passed as the click handler; it is not called during render.
        builder.AddAttribute(14, "onclick", OnClose);
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n");
        builder.AddMarkupContent(16, "<h4 class=\"fs-5 fw-bolder\">Broadcasts</h4>");
        builder.CloseElement();

        builder.AddMarkupContent(17, "\n");
        // The static part of the body is one markup block, which Blazor inserts as a unit and does
        // not diff element by element.
        builder.AddMarkupContent(18, "<div class=\"d-flex mt-3\"><img class=\"mx-auto mb-2\" src=\"/images/rocket.svg\">\n<div class=\"ms-3\">Well done! You've completed all the items on your list.</div></div>\n");

        builder.OpenElement(19, "div");
        builder.OpenComponent<TelerikButton>(20);
        builder.AddComponentParameter(21, "Class", "btn-tertiary float-end");
        // Performs the same action as the close icon.
        builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddContent(24, "Ok")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
