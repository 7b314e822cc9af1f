/*
 * Renders a modal listing of audio and video broadcasts as cards, using state and handlers that it
 * inherits from BroadcastsBase. Initialization passes the injected services to the base's
 * InitializedAsync, which fills the lists that rendering reads. While IsBusy is set, only a
 * spinner shows, and when both lists are null or empty, a single message replaces the content.
 * Audio cards offer an Acknowledge button until the item is acknowledged, and video cards offer a
 * Play button. A single VideoPlayerModal, shown while CurrentVideo is set, reports progress, end
 * and close back to base handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Shared.Modals;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Training;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace Qualavo.Mobile.Shared;

public class BroadcastsPopup : BroadcastsBase
{
    /// <summary>
    /// Added as a bare attribute to every element built here, and also written into each markup
    /// string, so that styles scoped under this attribute match both kinds of element.
    /// </summary>
    private const string CssScope = "b-cacu5emf8q";

    /// <summary>
    /// The logger is typed on BroadcastsBase, so its entries are logged under the base type's
    /// category rather than this class's.
    /// </summary>
    [Inject] private ILogger<BroadcastsBase> Logger { get; set; } = null!;
    [Inject] private IGuardTrainingVideoService TrainingVideoService { get; set; } = null!;
    [Inject] private IBroadcastsService BroadcastsService { get; set; } = null!;
    [Inject] private IGuardInfoService GuardInfoService { get; set; } = null!;

    protected override bool IsModal => true;

    protected override Task OnInitializedAsync()
    {
        // Hands every injected service to the base class so that its shared loading logic does the
        // work; the rendering below depends on the fields it sets.
        return InitializedAsync(GuardInfoService, BroadcastsService, TrainingVideoService, Logger);
    }

    /// <summary>
    /// Sequence numbers are fixed literals per source position, which lets the renderer diff frames
    /// between renders. Loop bodies reuse the same numbers on each iteration, so renumbering or
    /// reordering them changes how updates are matched.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The early return keeps the spinner as the only output, and the outer div is never opened
        // in this case.
        if (IsBusy)
        {
            builder.OpenComponent<Spinner>(0);
            builder.CloseComponent();
            return;
        }

        // Using `?.Any() != true` treats a null list the same as an empty one. For example,
        // AudioBroadcasts null with VideoBroadcasts empty shows the message and returns before the
        // wrapper div is opened.
        if (AudioBroadcasts?.Any() != true && VideoBroadcasts?.Any() != true)
        {
            builder.AddMarkupContent(1, "<label class=\"text-center\" b-cacu5emf8q>No broadcasts available</label>");
            return;
        }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "padding: 8px");
        builder.AddAttribute(4, CssScope);
        builder.AddMarkupContent(5, "<label class=\"pageHeader fw-600\" b-cacu5emf8q>Broadcasts</label>");

        // Each section is rendered only when its own list has items, so a popup holding only
        // videos skips the acknowledgement prompt entirely.
        if (AudioBroadcasts?.Any() == true)
        {
            builder.AddMarkupContent(6, "<label class=\"py-3\" b-cacu5emf8q>Please acknowledge that you have read <b b-cacu5emf8q>all the messages</b> before moving forward.</label>");
            foreach (var audioBroadcast in AudioBroadcasts)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card mb-2");
                builder.AddAttribute(9, CssScope);

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "card-body");
                builder.AddAttribute(12, "style", "color: black;");
                builder.AddAttribute(13, CssScope);

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "card-title");
                builder.AddAttribute(16, CssScope);
                builder.AddContent(17, audioBroadcast.Name);
                builder.CloseElement();
                builder.AddMarkupContent(18, "\r\n                        ");

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "text-prewrap");
                builder.AddAttribute(21, CssScope);
                builder.AddContent(22, audioBroadcast.Message);
                builder.CloseElement();
                builder.AddMarkupContent(23, "\r\n                        ");

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "text-end pt-3");
                builder.AddAttribute(26, CssScope);
                // Acknowledged items show a static badge instead of the button, so the click
                // handler cannot be raised again for them from this view.
                if (!audioBroadcast.IsAcknowledged)
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "mt-1");
                    builder.AddAttribute(29, CssScope);
                    builder.OpenComponent<TelerikButton>(30);
                    builder.AddAttribute(31, "Class", "float-end whiteButton fs-16");
                    builder.AddAttribute(32, "Size", "sm");
                    // The lambda captures the foreach variable, which C# scopes to each iteration,
                    // so every button passes its own broadcast to OnAcknowledgeAudioClick.
                    builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAcknowledgeAudioClick(audioBroadcast)));
                    builder.AddAttribute(34, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.AddMarkupContent(35, "<img class=\"float-start me-2\" src=\"/images/circle_check.svg\" style=\"margin-top: 3px; height: 16px;  filter: invert(26%) sepia(33%) saturate(1144%) hue-rotate(79deg) brightness(93%) contrast(87%);\" b-cacu5emf8q>\r\n                                        Acknowledge\r\n                                    ");
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(36, "<span class=\"badge badge-success\" b-cacu5emf8q>\r\n                                    Acknowledged\r\n                                </span>");
                }
                // These three closes match, in order, the button-area div, the card-body div and
                // the card div opened for this item.
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
        }

        if (VideoBroadcasts?.Any() == true)
        {
            builder.AddMarkupContent(37, "<label class=\"py-3\" b-cacu5emf8q>Before you proceed, please watch all the <b b-cacu5emf8q>required</b> videos in full.</label>");
            foreach (var video in VideoBroadcasts)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "card mb-2");
                builder.AddAttribute(40, CssScope);

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "card-body");
                builder.AddAttribute(43, CssScope);

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "card-title d-flex align-items-center");
                builder.AddAttribute(46, CssScope);
                builder.OpenElement(47, "label");
                builder.AddAttribute(48, "class", "flex-grow-1");
                builder.AddAttribute(49, CssScope);
                builder.AddContent(50, video.Title);
                builder.CloseElement();
                // The Required badge depends only on the video's flag and is independent of
                // whether the video has been watched.
                if (video.Required)
                {
                    builder.AddMarkupContent(51, "<div class=\"float-end reqiredIndicator\" b-cacu5emf8q><span class=\"fs-14\" b-cacu5emf8q>Required</span></div>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(52, "\r\n                        ");

                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "card-title d-flex align-items-center pt-2");
                builder.AddAttribute(55, CssScope);
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "flex-grow-1");
                builder.AddAttribute(58, CssScope);
                if (video.IsAcknowledged)
                {
                    builder.AddMarkupContent(59, "<div class=\"float-start watchedIndicator\" b-cacu5emf8q><img class=\"float-start me-2\" src=\"/images/circle_check.svg\" style=\"margin-top: 3px; height: 16px;  filter: invert(26%) sepia(33%) saturate(1144%) hue-rotate(79deg) brightness(93%) contrast(87%);\" b-cacu5emf8q>\r\n                                        <span class=\"fs-14\" b-cacu5emf8q>Watched</span></div>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n                            ");
                builder.OpenComponent<TelerikButton>(61);
                builder.AddAttribute(62, "Class", "float-end whiteButton");
                builder.AddAttribute(63, "Size", "sm");
                // As with the audio loop, each Play button captures its own video, and the base's
                // OnVideoClick receives that item.
                builder.AddAttribute(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnVideoClick(video)));
                builder.AddAttribute(65, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(66, "<img class=\"float-start me-2\" src=\"/images/playBlack.svg\" style=\"margin-top: 3px; height: 16px;\" b-cacu5emf8q>\r\n                                Play\r\n                            ");
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // There is one player for all the cards, placed after the loop. It is rendered only in
            // the video section, and its visibility follows CurrentVideo being non-null.
            builder.OpenComponent<VideoPlayerModal>(67);
            builder.AddAttribute(68, "IsVisible", CurrentVideo != null);
            builder.AddAttribute(69, "Video", CurrentVideo);
            builder.AddAttribute(70, "OnVideoProgressChanged", EventCallback.Factory.Create<double>(this, UpdateVideoProgress));
            builder.AddAttribute(71, "OnVideoEnd", EventCallback.Factory.Create<string>(this, OnVideoEnded));
            builder.AddAttribute(72, "OnClose", EventCallback.Factory.Create(this, OnCloseClick));
            builder.CloseComponent();
        }

        // This closes the outer padded div opened before the sections.
        builder.CloseElement();
    }
}
