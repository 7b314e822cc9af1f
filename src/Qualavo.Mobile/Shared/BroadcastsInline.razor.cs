/*
 * Renders the broadcasts page as a hand-built Blazor render tree, drawing its data from the
 * inherited BroadcastsBase state: AudioBroadcasts, VideoBroadcasts, IsBusy and CurrentVideo.
 * Loading is delegated to the base InitializedAsync with the four injected services. While busy a
 * spinner is shown, and when both lists are empty a single empty-state message appears. Otherwise
 * a two-tab strip switches between the audio list and the training video list, driven by
 * ShowAudioBroadcasts. A VideoPlayerModal is appended on every render and wired to the base
 * class's progress, end and close handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Modals;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Training;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Qualavo.Mobile.Shared;

/// <summary>
/// Routed at /broadcasts and rendered inline; IsModal below returns false for this variant.
/// </summary>
[Route("/broadcasts")]
public class BroadcastsInline : BroadcastsBase
{
    /// <summary>
    /// Marker attribute added to each element built here, matching the one already inside the
    /// literal markup strings, so the component's scoped style rules reach both kinds of output.
    /// </summary>
    private const string CssScope = "b-2qo05q0s21";

    [Inject] private ILogger<BroadcastsBase> Logger { get; set; }
    [Inject] private IGuardTrainingVideoService TrainingVideoService { get; set; }
    [Inject] private IBroadcastsService BroadcastsService { get; set; }
    [Inject] private IGuardInfoService GuardInfoService { get; set; }

    /// <summary>
    /// The injected services are passed to the base initializer rather than read by it, so they
    /// must be injected before it runs, which Blazor does before OnInitializedAsync.
    /// </summary>
    protected override Task OnInitializedAsync()
        => InitializedAsync(GuardInfoService, BroadcastsService, TrainingVideoService, Logger);

    protected override bool IsModal => false;
    private bool ShowAudioBroadcasts
    {
        get => showAudioBroadcasts;
        set
        {
            // The equality guard suppresses NotifyPropertyChanged when a tab that is already
            // active is clicked again.
            if (showAudioBroadcasts == value)
                return;
            showAudioBroadcasts = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to true, so the Broadcasts tab is the one selected on first render.
    /// </summary>
    private bool showAudioBroadcasts = true;

    /// <summary>
    /// Each builder call keeps a fixed sequence number tied to its place in the code, and the diff
    /// uses these numbers to match frames between renders. Calls inside loops reuse the same
    /// numbers on every pass, so any new call needs a number of its own. Example: with 0 audio and
    /// 2 videos, the tab strip is drawn with a Training badge of 2, and because the audio tab is
    /// active, the audio empty-state text is shown below it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The property pattern is false both for a null list and for an empty one, so neither case
        // needs a separate null check.
        var hasAudio = AudioBroadcasts is { Count: > 0 };
        var hasVideo = VideoBroadcasts is { Count: > 0 };

        // IsBusy takes precedence, so the spinner hides any list content left over from an earlier
        // load.
        if (IsBusy)
        {
            builder.OpenComponent<Spinner>(0);
            builder.CloseComponent();
        }
        else if (!hasAudio && !hasVideo)
        {
            // Shown only when neither list has items, so the tab strip is omitted entirely.
            builder.AddMarkupContent(1, "<img class=\"mx-auto mt-4\" style=\"width: 80px\" src=\"/images/megaphone.svg\" b-2qo05q0s21>\r\n    ");
            builder.AddMarkupContent(2, "<span class=\"mx-auto mt-4 broadcastsLabel\" b-2qo05q0s21>There is no content at the moment. Stay tuned.</span>");
        }
        else
        {
            builder.OpenElement(3, "ul");
            builder.AddAttribute(4, "class", "nav nav-pills mx-auto mb-3 bg-white grayBorder");
            // Adds a valueless attribute named by CssScope.
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "li");
            builder.AddAttribute(7, "class", "nav-item");
            // The callback is created with this as receiver, so the component re-renders after the
            // click and the tab classes and visible list follow the new value.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAudioBroadcasts = true));
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "span");
            // Exactly one tab carries "btn-primary active" at any time, because the two spans test
            // ShowAudioBroadcasts with opposite branches.
            builder.AddAttribute(11, "class", "nav-link py-1 my-1" + (ShowAudioBroadcasts ? " btn-primary active" : " inactive"));
            builder.AddAttribute(12, CssScope);
            builder.AddMarkupContent(13, "\r\n                Broadcasts\r\n");
            // The count badge appears only for a non-empty list; a zero count shows no badge
            // instead of a "0".
            if (hasAudio)
            {
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", "alertBadge");
                builder.AddAttribute(16, CssScope);
                builder.AddContent(17, AudioBroadcasts.Count);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(18, "\r\n        ");

            builder.OpenElement(19, "li");
            builder.AddAttribute(20, "class", "nav-item");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAudioBroadcasts = false));
            builder.AddAttribute(22, CssScope);
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "nav-link py-1 my-1" + (ShowAudioBroadcasts ? " inactive" : " btn-primary active"));
            builder.AddAttribute(25, CssScope);
            builder.AddMarkupContent(26, "\r\n                Training\r\n");
            if (hasVideo)
            {
                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "alertBadge");
                builder.AddAttribute(29, CssScope);
                builder.AddContent(30, VideoBroadcasts.Count);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Only the list for the active tab is built; the other tab's items are not rendered.
            if (ShowAudioBroadcasts)
                BuildAudioBroadcasts(builder, hasAudio);
            else
                BuildVideoBroadcasts(builder, hasVideo);
        }

        // Built outside the if/else chain, so the player stays in the tree even while busy or
        // empty; its visibility depends only on CurrentVideo.
        builder.OpenComponent<VideoPlayerModal>(100);
        // A null CurrentVideo hides the modal, and choosing a video through OnVideoClick is what
        // can make it visible.
        builder.AddComponentParameter(101, "IsVisible", CurrentVideo != null);
        builder.AddComponentParameter(102, "Video", CurrentVideo);
        builder.AddComponentParameter(103, "OnVideoProgressChanged", EventCallback.Factory.Create<double>(this, UpdateVideoProgress));
        builder.AddComponentParameter(104, "OnVideoEnd", EventCallback.Factory.Create<string>(this, OnVideoEnded));
        builder.AddComponentParameter(105, "OnClose", EventCallback.Factory.Create(this, OnCloseClick));
        builder.CloseComponent();
    }

    /// <summary>
    /// Writes either this tab's own empty-state text or a card for each audio broadcast, giving its
    /// name, its message and an acknowledge area. The message div uses text-prewrap so the text
    /// keeps its line breaks.
    /// </summary>
    private void BuildAudioBroadcasts(RenderTreeBuilder builder, bool hasAudio)
    {
        if (!hasAudio)
        {
            builder.AddMarkupContent(64, "<img class=\"mx-auto mt-4\" style=\"width: 80px\" src=\"/images/megaphone.svg\" b-2qo05q0s21>\r\n            ");
            builder.AddMarkupContent(65, "<span class=\"mx-auto mt-4 broadcastsLabel\" b-2qo05q0s21>There are no broadcasts at the moment. Stay tuned.</span>");
            return;
        }

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "broadcast-container");
        builder.AddAttribute(33, CssScope);
        foreach (var audioBroadcast in AudioBroadcasts)
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "card mb-2");
            builder.AddAttribute(36, CssScope);
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "card-body");
            builder.AddAttribute(39, "style", "color: black;");
            builder.AddAttribute(40, CssScope);

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "card-title");
            builder.AddAttribute(43, CssScope);
            builder.AddContent(44, audioBroadcast.Name);
            builder.CloseElement();

            builder.AddMarkupContent(45, "\r\n                        ");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "text-prewrap");
            builder.AddAttribute(48, CssScope);
            builder.AddContent(49, audioBroadcast.Message);
            builder.CloseElement();

            builder.AddMarkupContent(50, "\r\n                        ");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "pt-3");
            builder.AddAttribute(53, CssScope);
            // An unacknowledged broadcast gets an Acknowledge button, and an acknowledged one gets
            // a static "Acknowledged" indicator instead; the two branches use separate sequence
            // numbers.
            if (!audioBroadcast.IsAcknowledged)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "text-end mt-1");
                builder.AddAttribute(56, CssScope);
                builder.OpenComponent<TelerikButton>(57);
                builder.AddComponentParameter(58, "Class", "float-end whiteButton");
                builder.AddComponentParameter(59, "Size", "sm");
                // The loop variable is captured fresh on each iteration, so each button passes its
                // own broadcast to OnAcknowledgeAudioClick.
                builder.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAcknowledgeAudioClick(audioBroadcast)));
                builder.AddAttribute(61, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(62, "<img class=\"float-start me-2\" src=\"/images/circle_check.svg\" style=\"margin-top: 3px; height: 16px;  filter: invert(26%) sepia(33%) saturate(1144%) hue-rotate(79deg) brightness(93%) contrast(87%);\" b-2qo05q0s21>\r\n                                        Acknowledge\r\n                                    ")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(63, "<div class=\"float-start watchedIndicator\" b-2qo05q0s21><img class=\"float-start me-2\" src=\"/images/circle_check.svg\" b-2qo05q0s21>\r\n                                    <span class=\"fs-14\" b-2qo05q0s21>Acknowledged</span></div>");
            }
            // Closes the pt-3 wrapper, and the next two calls close the card body and then the
            // card, matching the three opens at the top of the loop body.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Mirrors the audio builder for training videos: a card per video with its title, an optional
    /// Required marker, a Watched marker when acknowledged, and a Play button.
    /// </summary>
    private void BuildVideoBroadcasts(RenderTreeBuilder builder, bool hasVideo)
    {
        if (!hasVideo)
        {
            builder.AddMarkupContent(98, "<img class=\"mx-auto mt-4\" style=\"width: 80px\" src=\"/images/megaphone.svg\" b-2qo05q0s21>\r\n            ");
            builder.AddMarkupContent(99, "<span class=\"mx-auto mt-4 broadcastsLabel\" b-2qo05q0s21>There is no training content at the moment. Stay tuned.</span>");
            return;
        }

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "broadcast-container");
        builder.AddAttribute(68, CssScope);
        foreach (var video in VideoBroadcasts)
        {
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "card mb-2");
            builder.AddAttribute(71, CssScope);
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "card-body");
            builder.AddAttribute(74, CssScope);

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "card-title d-flex align-items-center");
            builder.AddAttribute(77, CssScope);
            builder.OpenElement(78, "label");
            builder.AddAttribute(79, "class", "flex-grow-1");
            builder.AddAttribute(80, CssScope);
            builder.AddContent(81, video.Title);
            builder.CloseElement();
            // Required and IsAcknowledged are independent, so one video can show both markers at
            // once.
            if (video.Required)
                builder.AddMarkupContent(82, "<div class=\"float-end reqiredIndicator\" b-2qo05q0s21><span class=\"fs-14\" b-2qo05q0s21>Required</span></div>");
            builder.CloseElement();

            builder.AddMarkupContent(83, "\r\n                        ");

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "card-title d-flex align-items-center pt-2");
            builder.AddAttribute(86, CssScope);
            // The flex-grow-1 div is emitted even when empty so the Play button stays pushed to
            // the right edge of the row.
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "flex-grow-1");
            builder.AddAttribute(89, CssScope);
            if (video.IsAcknowledged)
                builder.AddMarkupContent(90, "<div class=\"float-start watchedIndicator\" b-2qo05q0s21><img class=\"float-start me-2\" src=\"/images/circle_check.svg\" b-2qo05q0s21>\r\n                                        <span class=\"fs-14\" b-2qo05q0s21>Watched</span></div>");
            builder.CloseElement();

            builder.AddMarkupContent(91, "\r\n                            ");

            builder.OpenComponent<TelerikButton>(92);
            builder.AddComponentParameter(93, "Class", "float-end whiteButton fw-bold fs-16");
            builder.AddComponentParameter(94, "Size", "sm");
            // Each Play button hands its own video to the inherited OnVideoClick; the modal shown
            // after this list then plays whatever CurrentVideo holds.
            builder.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnVideoClick(video)));
            builder.AddAttribute(96, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(97, "<img class=\"float-start me-2\" src=\"/images/playBlack.svg\" style=\"margin-top: 3px; height: 16px;\" b-2qo05q0s21>\r\n                                Play\r\n                            ")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        // Closes the broadcast-container opened before the loop, so the container is present even
        // when the loop runs once.
        builder.CloseElement();
    }
}
