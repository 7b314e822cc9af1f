/*
 * Hosts the BroadcastsPopup component inside a modal Telerik window sized to 90% of the screen, up
 * to 664px wide. The popup's OnAllRequiredBroadcastsAcknowledged event is wired to the inherited
 * OnClose, so the popup closes the modal by raising that event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class BroadcastsModal : BaseModalModel
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Modal", true);
        builder.AddComponentParameter(2, "Visible", IsVisible);
        builder.AddComponentParameter(3, "Width", "90%");
        builder.AddComponentParameter(4, "Height", "90%");
        builder.AddComponentParameter(5, "MaxWidth", "664px");
        builder.AddComponentParameter(6, "Class", "window-split-rounded-border");
        builder.AddAttribute(7, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BroadcastsPopup>(8);
        // Each time the popup raises this event, OnClose runs with this modal as the receiver, so
        // the modal re-renders afterward.
        builder.AddComponentParameter(9, "OnAllRequiredBroadcastsAcknowledged", EventCallback.Factory.Create<bool>(this, OnClose));
        builder.CloseComponent();
    }
}
