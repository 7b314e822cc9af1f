/*
 * Renders a modal, centred Telerik window that lists the view model's background tasks and their
 * step progress, or a message that all changes have been synced when there are none. The view
 * model supplies the task list and the step text. The base class supplies IsVisible and OnClose.
 * The parent controls visibility through IsVisible and is told of a close request through OnClose,
 * because this class never changes visibility itself.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.ViewModels;
using Qualavo.Mobile.Shared.Models;
using System;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Components;

namespace Qualavo.Mobile.Shared.Modals;
public class BackgroundTasksModal : BaseVMModalComponent<BackgroundTasksModalViewModel>
{
    /// <summary>
    /// Re-declared as a required parameter so the parent must pass in the view model that every
    /// part of the rendered content reads.
    /// </summary>
    [Parameter]
    public required override BackgroundTasksModalViewModel ViewModel { get; set; }

    /// <summary>
    /// Blazor diffs renders by these constant sequence numbers, so each number stays tied to one
    /// place in the markup and must not be reused there or reordered.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikWindow>(0);
        __builder.AddComponentParameter(1, "Draggable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
        __builder.AddComponentParameter(2, "Modal", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(3, "MaxWidth", "90%");
        __builder.AddComponentParameter(4, "MaxHeight", "90%");
        // Bound to the inherited flag on every render, so the window only hides when the parent
        // re-renders this component with IsVisible set to false.
        __builder.AddComponentParameter(5, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.IsVisible));
        __builder.AddComponentParameter(6, "Centered", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(7, "Class", "question-modal window-split-rounded-border");
        // The title-bar Close action and the footer button both raise the same OnClose callback.
        // Passing this as the receiver re-renders this component after the handler runs.
        __builder.AddAttribute(8, "WindowActions", (RenderFragment) (__builder2 =>
        {
            __builder2.OpenComponent<Telerik.Blazor.Components.WindowAction>(9);
            __builder2.AddComponentParameter(10, "Name", "Close");
            __builder2.AddComponentParameter(11, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClose)));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(12, "WindowTitle", (RenderFragment) (__builder2 =>
        {
            __builder2.AddMarkupContent(13, "<div id=\"title-container\" b-1l08v5zxms><div id=\"sync-icon\" b-1l08v5zxms><img src=\"/images/cloud-up.svg\" b-1l08v5zxms></div>\r\n            Syncing your progress\r\n        </div>");
        }));
        __builder.AddAttribute(14, "WindowContent", (RenderFragment) (__builder2 =>
        {
            // Count enumerates the whole task list. An empty list renders only the synced message
            // and skips the tasks container, but the Close footer below is still rendered in both
            // branches.
            if (this.ViewModel.BackgroundTasks.Count<BackgroundTaskProgress>() == 0)
                __builder2.AddMarkupContent(15, "<div class=\"w-100\" b-1l08v5zxms>\r\n                All changes have been synced.\r\n            </div>");
            else
            {
                __builder2.OpenElement(16, "div");
                __builder2.AddAttribute(17, "id", "tasks-container");
                __builder2.AddAttribute(18, "b-1l08v5zxms");
                // Every task reuses sequence numbers 19 to 40 and has no key, so when the list
                // changes Blazor matches task rows by their position.
                foreach (BackgroundTaskProgress backgroundTaskInfo in this.ViewModel.BackgroundTasks)
                {
                    __builder2.OpenElement(19, "div");
                    __builder2.AddAttribute(20, "class", "w-100 task-container");
                    __builder2.AddAttribute(21, "b-1l08v5zxms");
                    __builder2.OpenElement(22, "div");
                    __builder2.AddAttribute(23, "class", "progress-text-container");
                    __builder2.AddAttribute(24, "b-1l08v5zxms");
                    __builder2.OpenElement(25, "div");
                    __builder2.AddAttribute(26, "class", "progress-text");
                    __builder2.AddAttribute(27, "b-1l08v5zxms");
                    __builder2.AddContent(28, backgroundTaskInfo.Description);
                    __builder2.CloseElement();
                    // Tasks with one step or fewer show only their description. For example,
                    // TotalSteps 1 shows no step text and no bar, while TotalSteps 3 shows both.
                    if (backgroundTaskInfo.TotalSteps > 1)
                    {
                        __builder2.OpenElement(29, "div");
                        __builder2.AddAttribute(30, "class", "progress-steps-remaining-text");
                        __builder2.AddAttribute(31, "b-1l08v5zxms");
                        __builder2.AddContent(32, this.ViewModel.GetBackgroundTaskProgressText(backgroundTaskInfo));
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    // Checked a second time because the bar sits after the text container rather
                    // than inside it.
                    if (backgroundTaskInfo.TotalSteps > 1)
                    {
                        __builder2.OpenElement(33, "div");
                        __builder2.AddAttribute(34, "class", "progress-bar-container");
                        __builder2.AddAttribute(35, "b-1l08v5zxms");
                        // Max and ChunkCount both come from TotalSteps, so each chunk stands for
                        // one step. For example, TotalSteps 5 and CompletedSteps 2 give five
                        // chunks with a value of 2 out of 5.
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikChunkProgressBar>(36);
                        __builder2.AddComponentParameter(37, "Class", "w-100 task-progress-bar");
                        __builder2.AddComponentParameter(38, "Max", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(backgroundTaskInfo.TotalSteps));
                        __builder2.AddComponentParameter(39, "ChunkCount", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(backgroundTaskInfo.TotalSteps));
                        __builder2.AddComponentParameter(40, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(backgroundTaskInfo.CompletedSteps));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
            }
            __builder2.OpenElement(41, "div");
            __builder2.AddAttribute(42, "class", "w-100 modalActions");
            __builder2.AddAttribute(43, "b-1l08v5zxms");
            __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(44);
            __builder2.AddComponentParameter(45, "Class", "btn-link-tertiary");
            __builder2.AddComponentParameter(46, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClose)));
            __builder2.AddAttribute(47, "ChildContent", (RenderFragment) (__builder3 => __builder3.AddContent(48, "Close")));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
