/*
 * Shows a modal Telerik window that asks the user to hold the device near an NFC tag, with a
 * Cancel button. The class does no scanning. It only displays the prompt and dismisses it through
 * the inherited OnClose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class NFCScanModal : BaseModalModel
{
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
        builder.AddAttribute(7, "class", "containerPage");
        // The whole container closes the modal on click, so a tap anywhere in the content
        // dismisses the prompt, not only a tap on Cancel.
        builder.AddAttribute(8, "onclick", OnClose);

        builder.AddMarkupContent(10, "<div class=\"row\"><div class=\"completion-header\"><img class=\"status-icon pb-2\" src=\"/images/scanNfc.svg\">\n<label class=\"fw-600 py-2\">Ready to Scan</label></div></div>\n");
        builder.AddMarkupContent(11, "<label class=\"text-center mt-2\">\nPlease place your device near the NFC tag.\n</label>\n");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "w-100 pt-4");
        builder.OpenComponent<TelerikButton>(15);
        builder.AddComponentParameter(16, "Class", "btn-link-tertiary float-end");
        // A Cancel tap also bubbles up to the container's onclick, so OnClose runs for both.
        builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, "Cancel")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
