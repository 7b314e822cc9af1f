/*
 * Shows a modal, non-draggable Telerik window titled Broadcasts. It lists each broadcast's name
 * and message, followed by an Acknowledge button. The parent supplies the items through
 * AudioBroadcasts. Acknowledging only calls the inherited OnClose, so nothing is recorded per
 * message here.
 */
using static Qualavo.Mobile.Api.Contract.IvrWeb.GetBroadcastMessagesForMobileResponse;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class AudioBroadcastsModal : BaseModalModel
{
    [Parameter]
    public IEnumerable<AudioBroadcastForMobile> AudioBroadcasts { get; set; } = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Draggable", false);
        builder.AddComponentParameter(2, "Modal", true);
        builder.AddComponentParameter(3, "Width", "80%");
        builder.AddComponentParameter(4, "Height", "80%");
        builder.AddComponentParameter(5, "Visible", IsVisible);
        builder.AddAttribute(6, "WindowTitle", (RenderFragment)(title => title.AddContent(7, "Broadcasts")));
        builder.AddAttribute(8, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        // Every item reuses sequence numbers 9 to 14. No keys are set, so Blazor matches the
        // repeated items by position when diffing.
        foreach (var broadcast in AudioBroadcasts)
        {
            builder.OpenElement(9, "div");
            builder.OpenElement(10, "label");
            // Name and Message are added as text, so they are HTML-encoded rather than rendered as
            // markup.
            builder.AddContent(11, broadcast.Name);
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n");
            builder.OpenElement(13, "label");
            builder.AddContent(14, broadcast.Message);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<TelerikButton>(15);
        builder.AddComponentParameter(16, "Class", "btn-secondary w-100");
        builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, "Acknowledge")));
        builder.CloseComponent();
    }
}
