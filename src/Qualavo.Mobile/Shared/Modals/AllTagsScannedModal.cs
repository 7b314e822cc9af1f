/*
 * Renders a modal Telerik window saying that every checkpoint is done, with a close icon and a
 * Complete Tour button. BuildRenderTree opens the window and passes RenderWindowContent as its
 * content fragment. The button sends taps to HandleCompleteTourTapped, which awaits the parent's
 * OnSave callback. While that runs, ActionInProgress blocks repeat taps and makes
 * RenderCompleteButtonContent show a spinner instead of the label. Showing and closing rely on the
 * inherited IsVisible and OnClose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class AllTagsScannedModal : BaseModalModel
{
    [Parameter]
    public string? ModalTitle { get; set; }
    [Parameter]
    public string? ModalSubTitle { get; set; }
    [Parameter]
    public EventCallback OnSave { get; set; }
    /// <summary>
    /// Blocks overlapping saves and chooses the button's content. Only HandleCompleteTourTapped
    /// sets it.
    /// </summary>
    private bool ActionInProgress { get; set; }

    private async Task HandleCompleteTourTapped()
    {
        if (!ActionInProgress)
        {
            ActionInProgress = true;
            // Re-renders before the await so the spinner appears while OnSave is still running.
            // Without it, the label would stay until the handler finished.
            StateHasChanged();

            // A tap that arrives during this await finds the flag set and does nothing, so OnSave
            // never runs twice at once.
            await OnSave.InvokeAsync();

            StateHasChanged();

            // Clearing the flag lets a later tap start a new save.
            ActionInProgress = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Modal", true);
        builder.AddComponentParameter(2, "Width", "90%");
        builder.AddComponentParameter(3, "MaxWidth", "500px");
        // Each render passes the current inherited IsVisible, so the window opens or closes on the
        // next render after that value changes.
        builder.AddComponentParameter(4, "Visible", IsVisible);
        builder.AddAttribute(5, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "containerPage h-auto");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "w-100 pb-2");
        builder.OpenElement(15, "img");
        builder.AddAttribute(16, "class", "float-end");
        builder.AddAttribute(17, "src", "/images/times.svg");
        builder.AddAttribute(18, "style", "height: 20px;");
        // The close icon calls the inherited OnClose directly and does not check ActionInProgress.
        builder.AddAttribute(19, "onclick", OnClose);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(21, "\n<img class=\"mx-auto mb-2\" src=\"/images/checked.svg\" style=\"height: 90px;\">\n");
        builder.AddMarkupContent(22, "<label class=\"text-center\">All checkpoints completed!</label>\n");
        builder.AddMarkupContent(23, "<label class=\"pt-1 text-center\">You can now complete this tour.</label>\n");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "w-100 pt-4");
        builder.OpenComponent<TelerikButton>(27);
        builder.AddComponentParameter(28, "Class", "btn-primary h-100 float-end w-9em");
        // The callback takes this component as its receiver, so Blazor re-renders the modal after
        // the handler's task completes.
        builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCompleteTourTapped));
        builder.AddAttribute(30, "ChildContent", (RenderFragment)RenderCompleteButtonContent);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCompleteButtonContent(RenderTreeBuilder builder)
    {
        // This is read at render time, so the button's content follows the flag as it stands at
        // each render.
        if (ActionInProgress)
        {
            builder.AddMarkupContent(31, "<img class=\"float-start rotating-image\" src=\"images/spinner.svg\">");
        }
        else
        {
            builder.AddMarkupContent(32, "<span>Complete Tour</span>");
        }
    }
}
