/*
 * Shows a modal, non-draggable Telerik window titled Out of Allowed Area, whose body is the
 * DirectionsToDestination component. CurrentLocation, Destination, Pin and AttemptedAction are
 * handed straight to the child, with Pin going to its UserName parameter. The child also gets the
 * inherited OnClose as its OnCloseCallback. The title bar carries the window's built-in Close
 * action as well.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class OutOfAllowedAreaModal : BaseModalModel
{
    [Parameter]
    public LocationInfo? CurrentLocation { get; set; } 
    [Parameter]
    public GpsInfo? Destination { get; set; } 

    /// <summary>
    /// Forwarded to the child as UserName, not under the name Pin.
    /// </summary>
    [Parameter]
    public string? Pin { get; set; }

    [Parameter]
    public string? AttemptedAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Draggable", false);
        builder.AddComponentParameter(2, "Modal", true);
        builder.AddComponentParameter(3, "Visible", IsVisible);
        builder.AddComponentParameter(4, "Width", "90%");
        builder.AddComponentParameter(5, "Class", "outOfAllowedArea");
        builder.AddComponentParameter(6, "MaxWidth", "500px");
        builder.AddComponentParameter(7, "MaxHeight", "90%");
        builder.AddAttribute(8, "WindowActions", (RenderFragment)RenderWindowActions);
        builder.AddAttribute(11, "WindowTitle", (RenderFragment)(title => title.AddContent(12, "Out of Allowed Area")));
        builder.AddAttribute(13, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WindowAction>(9);
        // Uses the window's built-in Close action name. No OnClick handler is attached, so this
        // action does not call OnClose.
        builder.AddComponentParameter(10, "Name", "Close");
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DirectionsToDestination>(14);
        // Either location may be null; both are passed to the child as given, so the child decides
        // how to handle missing coordinates.
        builder.AddComponentParameter(15, "CurrentLocation", CurrentLocation);
        builder.AddComponentParameter(16, "Destination", Destination);
        builder.AddComponentParameter(17, "UserName", Pin);
        builder.AddComponentParameter(18, "AttemptedAction", AttemptedAction);
        builder.AddComponentParameter(19, "OnCloseCallback", EventCallback.Factory.Create(this, OnClose));
        builder.CloseComponent();
    }
}
