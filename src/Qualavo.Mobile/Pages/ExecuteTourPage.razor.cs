/*
 * Blazor page that runs one tour route. It shows a progress header, the route's checkpoint list
 * with a completed/incomplete filter, an options sheet for QR and NFC scanning, and modals for
 * checkpoint questions, tour completion, background uploads and incident reports. Page state lives
 * in the injected ExecuteTourPageViewModel: rendering reads its flags, and the handlers flip those
 * flags or call its methods. On initialization the page marks the cascading layout as modal, loads
 * the route, cancels pending local notifications for that route and subscribes to NFC messages,
 * and Dispose undoes the subscription and the modal flag. Scanned text from the NFC plugin or the
 * barcode popup is passed to the view model for processing.
 */
#nullable enable

using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using CommunityToolkit.Maui.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Plugin.LocalNotification;
using Plugin.NFC;
using Qualavo.Mobile.Components;
using Qualavo.Mobile.MauiPages;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Lists;
using Qualavo.Mobile.Shared.Modals;
using Qualavo.Mobile.Shared.Models.Enums;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using Telerik.Blazor.Components;
using Color = Microsoft.Maui.Graphics.Color;

namespace Qualavo.Mobile.Pages;

/// <summary>
/// The template requires all four segments, so a page reached through this route has all three
/// nullable string parameters set. The null-forgiving operators in OnInitializedAsync and in the
/// incident window rely on that. ExpectedTourDate is passed to the view model as the raw route
/// text, without parsing.
/// </summary>
[Route("/executeTour/{TourName}/{TourRouteId}/{TourId}/{ExpectedTourDate}")]
public class ExecuteTourPage : BaseVMComponent<ExecuteTourPageViewModel>
{
    /// <summary>
    /// Attribute name added to every element and markup fragment this page emits, so that styles
    /// keyed to it apply only to this page's markup.
    /// </summary>
    private const string CssScope = "b-bozznnns9v";

    /// <summary>
    /// Cascaded from the enclosing layout and null-checked at every use. Its IsQaSession flag is
    /// passed to the view model's Initialize and also decides whether the QA override modal is
    /// rendered.
    /// </summary>
    [CascadingParameter]
    public MainLayout? Layout { get; set; }
    
    [Parameter]
    public string? TourName { get; set; }
    [Parameter]
    public string? TourRouteId { get; set; }
    [Parameter]
    public string? TourId { get; set; }
    [Parameter]
    public string ExpectedTourDate { get; set; } = string.Empty;
    
    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it stays null until the
    /// first render has run. The question modal's alert callback uses a null-conditional call and
    /// does nothing before then.
    /// </summary>
    public TelerikNotification? PhotoDeletedNotification { get; set; }

    [Inject]
    public override ExecuteTourPageViewModel ViewModel { get; set; } = null!;

    [Inject]
    private IStatusBarService StatusBarService { get; set; } = null!;
    [Inject]
    private IConnectivityService ConnectivityService { get; set; } = null!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private ILogger<ExecuteTourPage> Logger { get; set; } = null!;
    [Inject]
    private IDynamicQuestionService DynamicQuestionService { get; set; } = null!;

    /// <summary>
    /// The order matters here: the view model is loaded before the notification lookup, and the NFC
    /// subscription is made last.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var pageLoadStopwatch = Stopwatch.StartNew();
        Logger.LogDebug("{page} initializing", GetType().Name);

        // Set before the first await so the initial render shows the spinner instead of a
        // half-loaded route.
        ViewModel.IsBusy = true;

        StatusBarService.StatusBarColor = Color.FromArgb("#104FA8");
        StatusBarService.BackgroundColor = Color.FromArgb("#F5F5F5");
        
        if (Layout != null)
        {
            // Reset to false in Dispose, so the layout's modal state lasts exactly as long as this
            // page.
            Layout.IsModal = true;
        }
        
        // Must finish before the lookup below, which compares against ViewModel.TourRoute as set
        // by this call.
        await ViewModel.Initialize(TourName!, TourRouteId!, TourId!, ExpectedTourDate, Layout?.IsQaSession == true);

        var pendingNotifications = await LocalNotificationCenter.Current.GetPendingNotificationList();
        // A pending notification matches when its ReturningData equals the loaded route's
        // TourRouteId rendered as a string. Only those are cancelled, and notifications for other
        // routes are left scheduled.
        var expectedNotifications = pendingNotifications?
            .Where(x => x.ReturningData == ViewModel.TourRoute?.TourRouteId.ToString())
            .ToArray();
        if (expectedNotifications != null && expectedNotifications.Any())
        {
            // clean up notifications when loading page
            LocalNotificationCenter.Current.Cancel(expectedNotifications.Select(n => n.NotificationId).ToArray());
        }

        // Messages arrive whenever the plugin reports one, but NfcTagScanned ignores them unless
        // the scanner modal is open. The handler is removed in Dispose.
        CrossNFC.Current.OnMessageReceived += NfcTagScanned;

        await base.OnInitializedAsync();

        // The logged time covers view-model initialization, the notification cleanup and the base
        // initialization.
        Logger.LogDebug("{page} initialization took {ms}ms", GetType().Name, pageLoadStopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Both menus are closed so the options sheet and filter panel do not remain open behind the
    /// scanner modal. ShowNfcScanner must be true for NfcTagScanned to accept a tag.
    /// </summary>
    private void ScanNfcTag()
    {
        ViewModel.ShowTourMenu = ViewModel.ShowMenu = false;
        ViewModel.ShowNfcScanner = true;

        CrossNFC.Current.StartListening();
    }

    /// <summary>
    /// Wired to the NFC modal's OnClose. Once ShowNfcScanner is false, any tag that still arrives
    /// is ignored by NfcTagScanned.
    /// </summary>
    private void CancelScanNfcTag()
    {
        ViewModel.ShowNfcScanner = false;

        CrossNFC.Current.StopListening();
    }

    /// <summary>
    /// Handles one tag per scanner opening. A message is accepted only while the scanner modal is
    /// shown and no other tag is being processed; every other message is dropped silently. Failures
    /// from processing or from stopping the listener reach the outer catch, which logs them and
    /// shows an error alert.
    /// </summary>
    private async void NfcTagScanned(Plugin.NFC.ITagInfo? tagInfo)
    {
        try
        {

            // The IsHandlingTag check drops a duplicate read that arrives while the first is still
            // in progress. Clearing ShowNfcScanner right after means a later read is also dropped
            // until ScanNfcTag runs again.
            if (!ViewModel.IsHandlingTag && ViewModel.ShowNfcScanner)
            {
                ViewModel.IsHandlingTag = true;
                ViewModel.ShowNfcScanner = false;
                // Renders at once so the scanner modal closes before the slower tag processing
                // starts.
                StateHasChanged();

                try
                {
                    // Stopping the listener is deferred by 500 ms and dispatched through
                    // InvokeAsync. It runs at the same time as tag processing rather than before
                    // it.
                    var tasks = new List<Task>
                    {
                        InvokeAsync(async () =>
                        {
                            await Task.Delay(500);
                            CrossNFC.Current.StopListening();
                        })
                    };

                    // Only the first record's message is used. With no records, or a blank
                    // message, only the listener stop runs and nothing is processed.
                    var tagContent = tagInfo?.Records?.FirstOrDefault()?.Message;
                    if (!string.IsNullOrWhiteSpace(tagContent))
                    {
                        tasks.Add(ViewModel.ProcessTagContent(tagContent));
                    }

                    // Waits for both the delayed stop and the processing, so the re-render below
                    // shows the result of the processing.
                    await Task.WhenAll(tasks);

                    StateHasChanged();
                }
                finally
                {
                    // In finally, so a failed scan still clears the flag, and the next opening of
                    // the scanner can accept a tag.
                    ViewModel.IsHandlingTag = false;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to scan NFC tag. {message}", ex.Message);
            await DialogService.ErrorAlertAsync(
                "There was an error scanning your NFC tag. If the problem persists, please close the app and try again.");
        }
    }

    /// <summary>
    /// Opens the camera barcode popup and hands any scanned text to the view model. Exceptions are
    /// logged and reported to the user in an alert rather than rethrown.
    /// </summary>
    private async void ShowScanner()
    {
        try
        {
            ViewModel.ShowTourMenu = ViewModel.ShowMenu = false;
            // The popup is shown on the MAUI main page, outside the Blazor render tree. It is
            // aligned to the top-left, and the await lasts until the popup closes with a result.
            var result = await Microsoft.Maui.Controls.Application.Current!.MainPage!.ShowPopupAsync(new ScanBarcodePage
            {
                HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Start,
                VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Start
            });

            // Only a non-blank string result is used. Any other result, including null, leaves the
            // page unchanged.
            if (result is string tagContent && !string.IsNullOrWhiteSpace(tagContent))
            {
                // QR content goes to BarcodeScanned, whereas NFC content goes to
                // ProcessTagContent.
                ViewModel.BarcodeScanned(tagContent);
            }
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to show scanner. {message}", ex.Message);
            await DialogService.ErrorAlertAsync(
                "There was an error scanning your QR code. If the problem persists, please close the app and try again.");
        }
    }

    /// <summary>
    /// Reverses what OnInitializedAsync set up. The NFC plugin's Current instance outlives the
    /// page, and without the unsubscribe it would keep calling NfcTagScanned on a disposed page.
    /// </summary>
    public override void Dispose()
    {
        CrossNFC.Current.OnMessageReceived -= NfcTagScanned;
        CrossNFC.Current.StopListening();
        
        if (Layout != null)
        {
            Layout.IsModal = false;
        }

        base.Dispose();
    }

    /// <summary>
    /// Builds the whole page by hand. Each sequence number must stay fixed for its position in this
    /// code, because the diffing matches elements by these numbers between renders. New nodes need
    /// new numbers rather than a renumbering of the existing ones. The page title and the
    /// notification host render in every state. Everything else renders only once IsBusy is false.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "QUALAVO- Tours")));
        builder.CloseComponent();

        // The spinner replaces the whole page body, including all modals, while the view model is
        // busy.
        if (ViewModel.IsBusy)
        {
            builder.OpenComponent<Spinner>(3);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "containerPage executeToursPage d-flex flex-column p-0 h-100 bg-white");
            builder.AddAttribute(6, CssScope);

            // Full-screen backdrop, present only while a menu is open. Tapping it closes both the
            // options sheet and the filter panel.
            if (ViewModel.ShowTourMenu || ViewModel.ShowMenu)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "id", "modalBackground");
                builder.AddAttribute(9, "onclick", new Action(() =>
                {
                    ViewModel.ShowTourMenu = false;
                    ViewModel.ShowMenu = false;
                }));
                builder.AddAttribute(10, CssScope);
                builder.CloseElement();
            }

            // tour header
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "k-flex-initial tourHeader p-2 mb-3");
            builder.AddAttribute(13, CssScope);

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex");
            builder.AddAttribute(16, CssScope);

            // The back link calls NavigateBackToTours and shows the route's TourName beside the
            // chevron.
            builder.OpenElement(17, "a");
            builder.AddAttribute(18, "onclick", new Action(() => ViewModel.NavigateBackToTours()));
            builder.AddAttribute(19, "class", "tourName float-start d-flex my-1 k-flex-auto me-2");
            builder.AddAttribute(20, CssScope);
            builder.AddMarkupContent(21, "<img class=\"float-start\" style=\"height: 28px; width:28px; padding: 6px 0 10px 0; margin: 0 8px;\" src=\"images/backChevron.svg\" b-bozznnns9v>");
            builder.AddContent(22, TourName);
            builder.CloseElement();
            // These whitespace fragments keep the spacing between inline elements.
            builder.AddMarkupContent(23, "\r\n                ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "id", "toolbar-items-container");
            builder.AddAttribute(26, CssScope);
            // The cloud button appears only while background work is in progress. Tapping it calls
            // BackgroundTasksButtonTapped, which can open the background tasks modal further down.
            if (ViewModel.IsBackgroundTaskInProgress)
            {
                builder.OpenElement(27, "button");
                builder.AddAttribute(28, "class", "btn");
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.BackgroundTasksButtonTapped));
                builder.AddAttribute(30, CssScope);
                builder.AddMarkupContent(31, "<img src=\"images/cloud-up-pulse.svg\" b-bozznnns9v>");
                builder.CloseElement();
            }
            builder.OpenElement(32, "img");
            // The funnel toggles the filter panel and turns blue while the panel is open.
            builder.AddAttribute(33, "src", ViewModel.ShowMenu ? "images/funnelBlue.svg" : "images/funnel.svg");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                ViewModel.ShowMenu = !ViewModel.ShowMenu;
            }));
            builder.AddAttribute(35, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n            ");

            // tour progress
            var tags = ViewModel.TourRoute?.Tags ?? new List<Tag>();
            // A tag counts as done by its IsCompleted flag. For example, with 8 tags of which 3
            // are completed, the bar has 8 chunks with 3 filled, and the label reads "3/8
            // completed". With no route loaded, the list is empty and the label reads "0/0
            // completed".
            var completedCount = tags.Count(t => t.IsCompleted);

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "mx-2 mt-2 d-flex k-flex-initial");
            builder.AddAttribute(39, CssScope);
            builder.OpenComponent<TelerikChunkProgressBar>(40);
            builder.AddComponentParameter(41, "Class", "w-100 tourProgress");
            // The bar's Max and Value are doubles, so the integer counts are cast.
            builder.AddComponentParameter(42, "Max", (double)tags.Count);
            builder.AddComponentParameter(43, "ChunkCount", tags.Count);
            builder.AddComponentParameter(44, "Value", (double)completedCount);
            builder.CloseComponent();
            builder.AddMarkupContent(45, "\r\n                ");
            builder.OpenElement(46, "label");
            builder.AddAttribute(47, "class", "text-nowrap ps-2 text-white");
            builder.AddAttribute(48, "style", "font-size: 12px; line-height: 13px;");
            builder.AddAttribute(49, CssScope);
            builder.AddContent(50, completedCount);
            builder.AddContent(51, "/");
            builder.AddContent(52, tags.Count);
            builder.AddContent(53, " completed");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // The offline banner is checked on every render, so it shows or hides on the next
            // render after connectivity changes.
            if (!ConnectivityService.IsConnected)
            {
                builder.OpenComponent<OfflineBanner>(54);
                builder.CloseComponent();
            }

            // The checkpoint list, options sheet and filter panel all need a loaded route. The
            // modals below render even without one.
            if (ViewModel.TourRoute != null)
            {
                // checkpoint list
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "dataForm k-flex-auto overflow-auto");
                builder.AddAttribute(57, CssScope);
                // Ticking both filters, or neither, shows all tags. Ticking only "Completed" shows
                // the tags that have a ScannedTimeLocal. Ticking only "Incomplete" shows the tags
                // without one. The string argument is a label passed to GetTourTagListViewModel
                // with each subset.
                if ((ViewModel.ShowCompleteTags && ViewModel.ShowIncompleteTags) || (!ViewModel.ShowCompleteTags && !ViewModel.ShowIncompleteTags))
                {
                    builder.OpenComponent<TourTagList>(58);
                    builder.AddComponentParameter(59, "ViewModel", ViewModel.GetTourTagListViewModel(ViewModel.TourRoute.Tags, ""));
                    builder.CloseComponent();
                }
                else if (ViewModel.ShowCompleteTags)
                {
                    builder.OpenComponent<TourTagList>(60);
                    // These filters test ScannedTimeLocal, while the progress bar above counts
                    // IsCompleted.
                    builder.AddComponentParameter(61, "ViewModel", ViewModel.GetTourTagListViewModel(ViewModel.TourRoute.Tags.Where(t => t.ScannedTimeLocal.HasValue), "complete"));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<TourTagList>(62);
                    builder.AddComponentParameter(63, "ViewModel", ViewModel.GetTourTagListViewModel(ViewModel.TourRoute.Tags.Where(t => !t.ScannedTimeLocal.HasValue), "incomplete"));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.AddMarkupContent(64, "\r\n            ");

                // options menu
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "id", "optionsMenu");
                // The extra onTop class is added only while the tour menu is expanded.
                builder.AddAttribute(67, "class", "px-3 pt-2" + (ViewModel.ShowTourMenu ? " onTop" : ""));
                builder.AddAttribute(68, CssScope);
                builder.AddMarkupContent(69, "<img class=\"mx-auto mb-2 d-block\" src=\"images/grabber.svg\" b-bozznnns9v>\r\n                ");

                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "id", "options-controls-container");
                builder.AddAttribute(72, "class", "pb-2");
                builder.AddAttribute(73, CssScope);

                builder.OpenElement(74, "a");
                builder.AddAttribute(75, "class", "float-start pt-1");
                builder.AddAttribute(76, "onclick", new Action(() => ViewModel.ToggleTourMenu()));
                builder.AddAttribute(77, CssScope);
                builder.OpenElement(78, "img");
                builder.AddAttribute(79, "class", "float-start");
                builder.AddAttribute(80, "id", "options-chevron");
                // The chevron points down while the tour menu is open, and up while it is closed.
                builder.AddAttribute(81, "src", $"images/{(ViewModel.ShowTourMenu ? "chevronDown" : "chevronUp")}.svg");
                builder.AddAttribute(82, CssScope);
                builder.CloseElement();
                builder.AddMarkupContent(83, "<span id=\"options-text\" b-bozznnns9v>Options</span>");
                builder.CloseElement();
                builder.AddMarkupContent(84, "\r\n                    ");

                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "id", "options-scan-controls");
                builder.AddAttribute(87, CssScope);

                builder.OpenComponent<TelerikButton>(88);
                builder.AddComponentParameter(89, "Class", "btn-primary-alt float-end");
                builder.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowScanner));
                // Each scan button is shown only when the route has at least one tag of its type.
                // With no route or no tags, both buttons are hidden.
                builder.AddComponentParameter(91, "Visible", ViewModel.TourRoute?.Tags?.Any(t => t.TagType == TagType.Qrcode) ?? false);
                builder.AddAttribute(92, "ChildContent", new RenderFragment(content =>
                    content.AddMarkupContent(93, "<img class=\"me-2 icon\" style=\"margin-top: -3px;\" src=\"images/qrCode.svg\" b-bozznnns9v>QR Code")));
                builder.CloseComponent();
                builder.AddMarkupContent(94, "\r\n                        ");

                builder.OpenComponent<TelerikButton>(95);
                builder.AddComponentParameter(96, "Class", "btn-primary-alt float-end");
                builder.AddComponentParameter(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ScanNfcTag));
                builder.AddComponentParameter(98, "Visible", ViewModel.TourRoute?.Tags?.Any(t => t.TagType == TagType.Nfc) ?? false);
                builder.AddAttribute(99, "ChildContent", new RenderFragment(content =>
                    content.AddMarkupContent(100, "<img class=\"me-2 icon\" style=\"margin-top: -3px;\" src=\"images/nfc.svg\" b-bozznnns9v>NFC Tag")));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();

                // The Complete Tour and Report an Incident actions appear only in the expanded
                // options sheet.
                if (ViewModel.ShowTourMenu)
                {
                    builder.AddMarkupContent(101, "<hr class=\"m-0\" b-bozznnns9v>\r\n                    ");
                    builder.OpenElement(102, "a");
                    builder.AddAttribute(103, "class", "float-start w-100 py-3");
                    // The menu calls CompleteTour with false. The all-tags-scanned modal's save
                    // calls the same method with true.
                    builder.AddAttribute(104, "onclick", new Func<Task>(() => ViewModel.CompleteTour(false)));
                    builder.AddAttribute(105, CssScope);
                    builder.AddMarkupContent(106, "<img class=\"float-start\" style=\"height: 28px;width:28px;padding: 6px;margin: -3px 8px 0 8px;\" src=\"images/stop.svg\" b-bozznnns9v>");
                    builder.AddMarkupContent(107, "<span class=\"white-text\" b-bozznnns9v>Complete Tour</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(108, "\r\n                    ");
                    builder.OpenElement(109, "a");
                    builder.AddAttribute(110, "class", "float-start w-100 py-3");
                    // The menu passes null as the checkpoint. The incident window reads whatever
                    // IncidentCheckpointId the view model then holds.
                    builder.AddAttribute(111, "onclick", new Action(() => ViewModel.ReportIncidentTapped(null)));
                    builder.AddAttribute(112, CssScope);
                    builder.AddMarkupContent(113, "<img class=\"float-start\" style=\"height: 28px;width:28px;padding: 6px;margin: -3px 8px 0 8px;\" src=\"images/green-warning.svg\" b-bozznnns9v>");
                    builder.AddMarkupContent(114, "<span class=\"white-text\" b-bozznnns9v>Report an Incident</span>");
                    builder.CloseElement();
                }
                builder.CloseElement();

                // checkpoint filter
                if (ViewModel.ShowMenu)
                {
                    // Filter panel with two checkboxes that write straight to the view model's
                    // ShowIncompleteTags and ShowCompleteTags. Those flags decide which
                    // TourTagList branch renders above.
                    builder.OpenElement(115, "div");
                    builder.AddAttribute(116, "class", "configMenu");
                    builder.AddAttribute(117, CssScope);
                    builder.AddMarkupContent(118, "<span class=\"m-auto fs-12 ps-2\" b-bozznnns9v>Filter checkpoints</span>\r\n                    ");

                    builder.OpenElement(119, "div");
                    builder.AddAttribute(120, "class", "py-1 px-2");
                    builder.AddAttribute(121, CssScope);
                    // Value, ValueChanged and this expression are given together, as two-way
                    // binding would supply them, so the checkbox can identify the field it edits.
                    Expression<Func<bool>> showIncompleteExpression = () => ViewModel.ShowIncompleteTags;
                    builder.OpenComponent<TelerikCheckBox<bool>>(122);
                    builder.AddComponentParameter(123, "Class", "me-2");
                    builder.AddComponentParameter(124, "Value", ViewModel.ShowIncompleteTags);
                    // The callback is created with this page as receiver, so the page re-renders
                    // after each change and the list follows the new filter.
                    builder.AddComponentParameter(125, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                    {
                        ViewModel.ShowIncompleteTags = value;
                    }));
                    builder.AddComponentParameter(126, "ValueExpression", showIncompleteExpression);
                    builder.CloseComponent();
                    builder.AddContent(127, "Incomplete");
                    builder.CloseElement();
                    builder.AddMarkupContent(128, "\r\n                    <hr style=\"margin: 5px 0;\" b-bozznnns9v>\r\n                    ");

                    builder.OpenElement(129, "div");
                    builder.AddAttribute(130, "class", "py-1 px-2");
                    builder.AddAttribute(131, CssScope);
                    Expression<Func<bool>> showCompleteExpression = () => ViewModel.ShowCompleteTags;
                    builder.OpenComponent<TelerikCheckBox<bool>>(132);
                    builder.AddComponentParameter(133, "Class", "me-2");
                    builder.AddComponentParameter(134, "Value", ViewModel.ShowCompleteTags);
                    builder.AddComponentParameter(135, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                    {
                        ViewModel.ShowCompleteTags = value;
                    }));
                    builder.AddComponentParameter(136, "ValueExpression", showCompleteExpression);
                    builder.CloseComponent();
                    builder.AddContent(137, "Completed");
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // modals
            builder.OpenComponent<NFCScanModal>(138);
            // Shown while ShowNfcScanner is true. Closing the modal runs CancelScanNfcTag, which
            // also stops the NFC listener.
            builder.AddComponentParameter(139, "IsVisible", ViewModel.ShowNfcScanner);
            builder.AddComponentParameter(140, "OnClose", EventCallback.Factory.Create(this, CancelScanNfcTag));
            builder.CloseComponent();

            builder.OpenComponent<QuestionModal>(141);
            // The question modal is visible only when its view model holds the same tag instance
            // as the page's ActiveTag and has at least one question. If both tags are null, the
            // references match, and visibility then depends on the questions alone.
            builder.AddComponentParameter(142, "IsVisible",
                ReferenceEquals(ViewModel.QuestionModalVM.ActiveTag, ViewModel.ActiveTag)
                && (ViewModel.QuestionModalVM.Questions?.Any() ?? false));
            builder.AddComponentParameter(143, "ModalTitle", ViewModel.ActiveTag?.Name);
            builder.AddComponentParameter(144, "ModalSubTitle", "Checkpoint tasks");
            builder.AddComponentParameter(145, "ViewModel", ViewModel.QuestionModalVM);
            builder.AddComponentParameter(146, "OnHelpClicked", EventCallback.Factory.Create(this, () =>
            {
                ViewModel.ActiveTag = ViewModel.ActiveTag;
            }));
            // Closing saves the questions with false, and completing saves them with true, through
            // the same SaveQuestions method.
            builder.AddComponentParameter(147, "OnClose", EventCallback.Factory.Create(this, () => ViewModel.SaveQuestions(false)));
            builder.AddComponentParameter(148, "ShowAlertMessage", EventCallback.Factory.Create<string>(this, message =>
            {
                // Messages from the question modal are shown as toasts the user cannot close,
                // through the notification captured at the end of this method.
                PhotoDeletedNotification?.Show(new NotificationModel { Text = message, Closable = false });
            }));
            builder.AddComponentParameter(149, "OnComplete", EventCallback.Factory.Create(this, () => ViewModel.SaveQuestions(true)));
            builder.CloseComponent();

            builder.OpenComponent<TourCompletionModal>(150);
            builder.AddComponentParameter(151, "IsVisible", ViewModel.Completing);
            // The close handler is chosen at render time from TourCompletionType. After a Success
            // the user goes back to the tour list. Any other type just hides the modal and stays
            // on the route.
            builder.AddComponentParameter(152, "OnClose", EventCallback.Factory.Create(this,
                ViewModel.TourCompletionType == TourCompletionType.Success
                    ? new Action(() => ViewModel.NavigateBackToTours())
                    : new Action(() => ViewModel.Completing = false)));
            builder.AddComponentParameter(153, "TourName", TourName);
            builder.AddComponentParameter(154, "TourCompletionType", ViewModel.TourCompletionType);
            builder.AddComponentParameter(155, "IncompleteCheckpoints", ViewModel.IncompleteTourCheckpoints);
            builder.CloseComponent();

            builder.OpenComponent<AllTagsScannedModal>(156);
            // Offered while ShowCompleteMessage is set. Saving completes the tour with true, and
            // closing only hides the message.
            builder.AddComponentParameter(157, "IsVisible", ViewModel.ShowCompleteMessage);
            builder.AddComponentParameter(158, "OnSave", EventCallback.Factory.Create(this, () => ViewModel.CompleteTour(true)));
            builder.AddComponentParameter(159, "OnClose", EventCallback.Factory.Create(this, () =>
            {
                ViewModel.ShowCompleteMessage = false;
            }));
            builder.CloseComponent();

            builder.OpenComponent<BackgroundTasksModal>(160);
            // The background tasks modal is driven by its own view model and visibility flag, and
            // closes through CloseBackgroundTasksModal.
            builder.AddComponentParameter(161, "IsVisible", ViewModel.BackgroundTasksModalVisible);
            builder.AddComponentParameter(162, "OnClose", EventCallback.Factory.Create(this, ViewModel.CloseBackgroundTasksModal));
            builder.AddComponentParameter(163, "ViewModel", ViewModel.BackgroundTasksModalViewModel);
            builder.CloseComponent();
            builder.AddMarkupContent(164, "\r\n    ");

            // Modal window for incident reports, shown while ShowIncidentModal is true. The
            // IncidentReport component inside it clears that flag through CloseModal.
            builder.OpenComponent<TelerikWindow>(165);
            builder.AddComponentParameter(166, "Class", "incidentReportModal");
            builder.AddComponentParameter(167, "Modal", true);
            builder.AddComponentParameter(168, "Visible", ViewModel.ShowIncidentModal);
            builder.AddComponentParameter(169, "Resizable", false);
            builder.AddComponentParameter(170, "Width", "90%");
            builder.AddComponentParameter(171, "MaxHeight", "90%");
            builder.AddAttribute(172, "WindowContent", new RenderFragment(content =>
            {
                content.OpenComponent<IncidentReport>(173);
                content.AddComponentParameter(174, "CheckpointId", ViewModel.IncidentCheckpointId);
                // The route segment is parsed into a Guid each time this content renders.
                content.AddComponentParameter(175, "TourRouteId", (Guid?)Guid.Parse(TourRouteId!));
                content.AddComponentParameter(176, "CloseModal", EventCallback.Factory.Create(this, () =>
                {
                    ViewModel.ShowIncidentModal = false;
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            // Only in a QA session does a second completion modal appear. It lists the route's
            // incomplete tags, by IsCompleted, and lets the tester pick one instead of scanning
            // it.
            if (Layout?.IsQaSession == true)
            {
                builder.OpenComponent<TourCompletionModal>(177);
                builder.AddComponentParameter(178, "IsVisible", ViewModel.ShowScanOverrideModal);
                builder.AddComponentParameter(179, "OnClose", EventCallback.Factory.Create(this, () =>
                {
                    ViewModel.ShowScanOverrideModal = false;
                }));
                builder.AddComponentParameter(180, "TourName", "QA: " + TourName);
                builder.AddComponentParameter(181, "TourCompletionType", TourCompletionType.Qa);
                builder.AddComponentParameter(182, "IncompleteCheckpoints", ViewModel.TourRoute?.Tags.Where(tag => !tag.IsCompleted).ToList());
                // The picked tag's TagContents goes through the same ProcessTagContent path as an
                // NFC read.
                builder.AddComponentParameter(183, "CheckpointSelected", EventCallback.Factory.Create<Tag>(this, tag => ViewModel.ProcessTagContent(tag?.TagContents)));
                builder.CloseComponent();
            }
        }

        // Rendered outside the busy branch, so the reference is captured on the first render even
        // while the spinner is showing.
        builder.OpenComponent<TelerikNotification>(184);
        builder.AddComponentParameter(185, "HorizontalPosition", NotificationHorizontalPosition.Center);
        builder.AddComponentParameter(186, "Class", "alertToast");
        builder.AddComponentReferenceCapture(187, value => PhotoDeletedNotification = (TelerikNotification)value);
        builder.CloseComponent();
    }
}
