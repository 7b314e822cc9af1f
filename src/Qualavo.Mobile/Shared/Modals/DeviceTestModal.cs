/*
 * Wraps the DeviceTestInfo component in a modal Telerik window. It passes the inherited OnClose as
 * the child's CloseTestInfo callback so the child can dismiss the window. Visibility follows the
 * inherited IsVisible.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Authentication;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class DeviceTestModal : BaseModalModel
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Modal", true);
        builder.AddComponentParameter(2, "Visible", IsVisible);
        builder.AddComponentParameter(3, "Width", "90%");
        builder.AddComponentParameter(4, "MaxWidth", "664px");
        builder.AddAttribute(5, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DeviceTestInfo>(6);
        // The callback takes this modal as its receiver, so the modal re-renders after the child's
        // close request is handled.
        builder.AddComponentParameter(7, "CloseTestInfo", EventCallback.Factory.Create(this, OnClose));
        builder.CloseComponent();
    }
}
