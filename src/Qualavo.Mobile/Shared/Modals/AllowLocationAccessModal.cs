/*
 * Renders a modal Telerik window asking for precise location access, with a title, an explanation,
 * a primary button and two ways to dismiss it. BuildRenderTree opens the window and passes
 * RenderWindowContent as its content. The button forwards taps to the parent's OnLocationRequested
 * callback. The close icon and the "No, thanks" link both call the inherited OnClose. The class
 * itself neither requests location nor hides the window.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class AllowLocationAccessModal : BaseModalModel
{
    /// <summary>
    /// The parent supplies this callback. The modal does not close itself when it fires, so any
    /// hiding is up to the handler.
    /// </summary>
    [Parameter]
    public EventCallback OnLocationRequested { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Modal", true);
        builder.AddComponentParameter(2, "Visible", IsVisible);
        builder.AddComponentParameter(3, "Width", "90%");
        builder.AddComponentParameter(4, "MaxWidth", "500px");
        builder.AddAttribute(5, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "containerPage p-2 h-auto");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "row");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "w-100 pb-3");
        builder.AddMarkupContent(12, "<h4 class=\"fs-5 float-start fw-bold\">Allow location access</h4>\n");
        builder.OpenElement(13, "img");
        builder.AddAttribute(14, "class", "float-end");
        builder.AddAttribute(15, "src", "/images/times.svg");
        builder.AddAttribute(16, "style", "height: 20px;");
        builder.AddAttribute(17, "onclick", OnClose);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(18, "\n");
        builder.AddMarkupContent(19, "<label>Guardline requires access to your precise location <b class=\"fw-bold\">while using this app.</b>This will help report your shift's accuracy.</label>\n");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "w-100 pt-1");

        builder.OpenComponent<TelerikButton>(22);
        builder.AddComponentParameter(23, "Class", "btn-primary w-100 mt-4");
        // The callback takes this component as its receiver, so the modal re-renders after the
        // parent's handler finishes. If the parent sets no callback, the tap does nothing.
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLocationRequested));
        // The label is added as text content, so it is HTML-encoded, unlike the raw markup blocks
        // above.
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, "Turn on precise location")));
        builder.CloseComponent();

        builder.AddMarkupContent(27, "\n");
        builder.OpenElement(28, "a");
        builder.AddAttribute(29, "class", "pt-3 d-block text-center text-decoration-none");
        // margin is declared twice. In CSS the later declaration wins, so margin: auto applies.
        builder.AddAttribute(30, "style", "width: 80px;margin: 1em auto 0 auto;font-size: 16px;margin: auto;");
        // Dismissing through this link calls the same OnClose as the close icon and never invokes
        // OnLocationRequested.
        builder.AddAttribute(31, "onclick", OnClose);
        builder.AddContent(32, "No, thanks");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
