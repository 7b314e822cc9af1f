/*
 * A Blazor page at /tours that, once the guard is clocked in, loads the available tours, splits
 * them into Now, Upcoming and Past lists by time and status, and lets a tour in the Now list be
 * started. OnInitializedAsync initializes the view model and then calls RefreshTours. RefreshTours
 * runs again when connectivity comes back and after the user acknowledges an expired-tour message.
 * Starting a tour goes through StartTourHandler, which either sets TourExpirationDate or
 * TourRangeException to show a modal, or calls ExecuteTour to cache the tour and navigate to its
 * route. IsBusy is shared state: RefreshTours refuses to run while it is set, and the render shows
 * only a spinner while it is true. The render tree is built by hand, with regions letting the tab
 * and list helpers number their own frames from zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Qualavo.GuardTours.Contract;
using Qualavo.GuardTours.Contract.Common.Enums;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Lists;
using Qualavo.Mobile.Shared.Modals;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Pages
{
    [Route("/tours")]
    public class ToursPage : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Added as an attribute to each element this page builds by hand. The literal markup
        /// strings carry the same attribute, so styles that match it apply to both kinds of
        /// content.
        /// </summary>
        private const string CssScope = "b-gyeommwatq";

        /// <summary>
        /// Shown by RenderTourList whenever the selected list is null or has no items.
        /// </summary>
        private const string EmptyToursMarkup =
            "<div class=\"toursEmpty\" b-gyeommwatq><img id=\"toursIcon\" src=\"images/tourCircle.svg\" class=\"tour\" b-gyeommwatq>\r\n" +
            "                        <span b-gyeommwatq>Nothing to show here at the moment.</span></div>";

        private bool isClockedIn;
        private List<TourAvailableV2> previousTours;
        private IEnumerable<TourAvailableV2> currentTours;
        private IEnumerable<TourAvailableV2> upcomingTours;
        /// <summary>
        /// When non-null, the completion-date-passed modal is visible. StartTourHandler sets it,
        /// and the modal's acknowledgement clears it.
        /// </summary>
        private DateTime? tourExpirationDate;
        /// <summary>
        /// When non-null, the out-of-range modal is visible. StartTourHandler sets it, and the
        /// modal's OnClose callback clears it.
        /// </summary>
        private TourRangeException? tourRangeException;
        /// <summary>
        /// The selected tab. A tab click writes it and the next render picks the list from it. Any
        /// value other than Upcoming or Past, including the enum's zero value before any click,
        /// shows the current list.
        /// </summary>
        private TourTiming tourTiming;

        private ToursPageViewModel viewModel;
        private ITourDataHelper tourDataHelper;
        private IStatusBarService statusBarService;
        private IConnectivityService connectivityService;
        private IGeolocationService geolocationService;
        private NavigationManager navigationManager;
        private IGuardInfoService guardInfoService;
        private IDataSyncService dataSyncService;
        private IDialogService dialogService;
        private ILogger<ToursPage> logger;
        private ITourCacheService tourCacheService;
        private IToursService toursService;

        /// <summary>
        /// Each setter in this class routes through the base Set helper with its own property name
        /// rather than assigning the field directly.
        /// </summary>
        public bool IsClockedIn
        {
            get => isClockedIn;
            set => Set(ref isClockedIn, value, nameof(IsClockedIn));
        }

        public List<TourAvailableV2> PreviousTours
        {
            get => previousTours;
            private set => Set(ref previousTours, value, nameof(PreviousTours));
        }

        private IEnumerable<TourAvailableV2> CurrentTours
        {
            get => currentTours;
            set => Set(ref currentTours, value, nameof(CurrentTours));
        }

        private IEnumerable<TourAvailableV2> UpcomingTours
        {
            get => upcomingTours;
            set => Set(ref upcomingTours, value, nameof(UpcomingTours));
        }

        private DateTime? TourExpirationDate
        {
            get => tourExpirationDate;
            set => Set(ref tourExpirationDate, value, nameof(TourExpirationDate));
        }

        private TourRangeException? TourRangeException
        {
            get => tourRangeException;
            set => Set(ref tourRangeException, value, nameof(TourRangeException));
        }

        private TourTiming TourTiming
        {
            get => tourTiming;
            set => Set(ref tourTiming, value, nameof(TourTiming));
        }

        /// <summary>
        /// Blazor fills [Inject] properties even when they are private, before OnInitializedAsync
        /// runs, so these services are usable from initialization on.
        /// </summary>
        [Inject]
        private ToursPageViewModel ViewModel
        {
            get => viewModel;
            set => Set(ref viewModel, value, nameof(ViewModel));
        }

        [Inject]
        private ITourDataHelper TourDataHelper
        {
            get => tourDataHelper;
            set => Set(ref tourDataHelper, value, nameof(TourDataHelper));
        }

        [Inject]
        private IStatusBarService StatusBarService
        {
            get => statusBarService;
            set => Set(ref statusBarService, value, nameof(StatusBarService));
        }

        [Inject]
        private IConnectivityService ConnectivityService
        {
            get => connectivityService;
            set => Set(ref connectivityService, value, nameof(ConnectivityService));
        }

        [Inject]
        private IGeolocationService GeolocationService
        {
            get => geolocationService;
            set => Set(ref geolocationService, value, nameof(GeolocationService));
        }

        [Inject]
        private NavigationManager NavigationManager
        {
            get => navigationManager;
            set => Set(ref navigationManager, value, nameof(NavigationManager));
        }

        [Inject]
        private IGuardInfoService GuardInfoService
        {
            get => guardInfoService;
            set => Set(ref guardInfoService, value, nameof(GuardInfoService));
        }

        [Inject]
        private IDataSyncService DataSyncService
        {
            get => dataSyncService;
            set => Set(ref dataSyncService, value, nameof(DataSyncService));
        }

        [Inject]
        private IDialogService DialogService
        {
            get => dialogService;
            set => Set(ref dialogService, value, nameof(DialogService));
        }

        [Inject]
        private ILogger<ToursPage> Logger
        {
            get => logger;
            set => Set(ref logger, value, nameof(Logger));
        }

        [Inject]
        private ITourCacheService TourCacheService
        {
            get => tourCacheService;
            set => Set(ref tourCacheService, value, nameof(TourCacheService));
        }

        [Inject]
        private IToursService ToursService
        {
            get => toursService;
            set => Set(ref toursService, value, nameof(ToursService));
        }

        protected override async Task OnInitializedAsync()
        {
            // IsBusy is cleared again before RefreshTours, because RefreshTours returns at once
            // while it is set; leaving it true would skip the first load.
            IsBusy = true;
            await ViewModel.InitializeAsync();
            IsBusy = false;
            // The stopwatch starts after view-model initialization, so the logged time covers only
            // the status bar, the subscription and the first refresh.
            var pageLoadStopwatch = Stopwatch.StartNew();
            Logger.LogDebug("{page} initializing", GetType().Name);

            try
            {
                StatusBarService.StatusBarColor = Microsoft.Maui.Graphics.Color.FromArgb("#235791");
                StatusBarService.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#235791");

                // Subscribed here and removed in Dispose. The handler reruns RefreshTours when the
                // connection returns.
                ConnectivityService.ConnectivityRecovered += ConnectivityService_ConnectivityRecovered;

                await RefreshTours();
                await base.OnInitializedAsync();
            }
            catch (Exception e)
            {
                // RefreshTours catches its own failures once past its opening checks. This catch
                // covers anything else thrown here, such as from the status-bar setup or the base
                // initialization, and the timing log below still runs.
                Logger.LogAdaptive(e, "ToursPage failed to initialize. {message}", e.Message);
                await DialogService.ErrorAlertAsync("There was an error retrieving tours.");
            }

            Logger.LogDebug("{page} initialization took {ms}ms", GetType().Name, pageLoadStopwatch.ElapsedMilliseconds);
        }

        public void Dispose()
        {
            // Without this, the connectivity service would keep a reference to a disposed page and
            // keep calling RefreshTours on it.
            ConnectivityService.ConnectivityRecovered -= ConnectivityService_ConnectivityRecovered;
        }

        private async void ConnectivityService_ConnectivityRecovered()
        {
            await RefreshTours();
        }

        private async Task RefreshTours()
        {
            // Returning quietly when busy keeps startup, reconnect and modal-triggered refreshes
            // from overlapping. When offline, the render already shows the reconnect message
            // instead of lists.
            if (IsBusy || !ConnectivityService.IsConnected)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // When clock-in is still needed, the current and upcoming lists are cleared but
                // PreviousTours keeps its last value. The render then shows the clock-in prompt
                // instead of any list. This return still passes through finally.
                if (await ViewModel.CheckShouldClockIn())
                {
                    IsClockedIn = false;
                    CurrentTours = UpcomingTours = null;
                    return;
                }

                IsClockedIn = true;

                // The sync is awaited first, so the read below runs only after it completes. A
                // sync failure skips the read and lands in the catch.
                await DataSyncService.RefreshTours();

                // A null result becomes an empty list. Sorting on HasValue puts false before true,
                // so tours with no actual start come first, and ties keep start-time order.
                var tours = (await ToursService.GetAvailableToursAsync(false))?
                            .OrderBy(t => t.ActualStartTimeLocal.HasValue) // Tours not started yet first
                            .ThenBy(t => t.StartTimeLocal) //then order by start time
                            .ToList() ?? new List<TourAvailableV2>();

                // Past means completed, or ended before now. A missing end time defaults to now,
                // and now < now is false, so such a tour is never past by time alone.
                PreviousTours = tours.Where(t => t.Status == TourStatus.Completed || t.EndTimeLocal.GetValueOrDefault(DateTime.Now) < DateTime.Now).ToList();

                // Current needs a start at or before now and an end strictly after now. A null end
                // makes the lifted comparison false, so that tour is excluded. Example: at 9:30 a
                // 9:00–10:00 tour is current, but at exactly 10:00 it is neither current nor past
                // unless completed.
                CurrentTours = tours.Where(t => !PreviousTours.Contains(t)
                                                && t.StartTimeLocal <= DateTime.Now
                                                && t.EndTimeLocal > DateTime.Now).ToList();

                // Upcoming is filtered by start time only, not against PreviousTours, so a
                // completed tour with a future start appears in both lists.
                UpcomingTours = tours.Where(t => t.StartTimeLocal > DateTime.Now).ToList();
            }
            catch (Exception e)
            {
                Logger.LogAdaptive(e, "ToursPage failed to refresh. {message}", e.Message);
                await DialogService.ErrorAlertAsync("There was an error retrieving tours");
            }
            finally
            {
                // Runs after success, failure or the clock-in return, so the spinner is cleared in
                // every case. A rerender is requested even when the call came from the
                // connectivity event rather than a UI event.
                IsBusy = false;
                StateHasChanged();
            }
        }

        private async Task StartTourHandler(TourAvailableV2 availableTour)
        {
            // While busy the render shows only the spinner, which also hides both modals. This
            // handler is invoked through an EventCallback bound to this page, so the page
            // rerenders when the handler finishes, showing any modal set below.
            IsBusy = true;

            try
            {
                var tour = TourDataHelper.GetTourForAvailableTour(availableTour);

                if (tour.TourRoute == null)
                {
                    await DialogService.ErrorAlertAsync("Unable to get tour details");
                    return;
                }

                // Both sides are compared in UTC. A null completion date makes the lifted
                // comparison false, so that tour is treated as not expired. Setting
                // TourExpirationDate opens the modal instead of navigating.
                if (tour.TourRequiredCompletionDate?.ToUniversalTime() < DateTime.UtcNow)
                {
                    // Expired tour
                    TourExpirationDate = tour.TourRequiredCompletionDate;
                    return;
                }

                // A route with no coordinates cannot be range-checked, so the tour starts without
                // reading the location.
                if (tour.TourRoute.Latitude == null || tour.TourRoute.Longitude == null)
                {
                    ExecuteTour(tour);
                    return;
                }

                var currentLocation = await GeolocationService.GetLocationAsync();

                // The && short-circuits, so the confirm dialog appears only when no location came
                // back.
                var locationUnknownUserConfirmed = currentLocation == null &&
                                                   await DialogService.ConfirmAsync(
                                                       "We're unable to access your current location to verify your grossDistance " +
                                                       "from the tour. Do you want to continue?",
                                                       "Cannont access current location");
                
                if (locationUnknownUserConfirmed)
                {
                    ExecuteTour(tour);
                    return;
                }

                // Location unknown and the user declined: stop without starting the tour.
                if (currentLocation == null)
                {
                    return;
                }

                var distance = currentLocation != null
                    ? GeolocationService.CalculateDistance(currentLocation, tour.TourRoute.Latitude!.Value, tour.TourRoute.Longitude!.Value)
                    : 0;

                // Distance is scaled by 1000 before it is compared with Radius. Example: a
                // distance of 0.15 gives 150, which passes a Radius of 200 and starts the tour,
                // while 0.25 gives 250 and raises the range modal. With a null Radius the
                // comparison is false, so the modal is raised with radius 0.
                if (distance * 1000 <= (tour.TourRoute.Radius ?? null))
                {
                    ExecuteTour(tour);
                }
                else
                {
                    // The exception object carries the tour, so the modal's acknowledgement can
                    // pass it back to ExecuteTour and start the tour anyway.
                    TourRangeException = new TourRangeException(distance, tour.TourRoute?.Radius ?? 0, tour);
                }
            }
            catch (Exception e)
            {
                Logger.LogAdaptive(e, "Failed to start tour. {message}", e.Message);
                await DialogService.ErrorAlertAsync("There was an error retrieving tours.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteTour(Tour tour)
        {
            // The full Tour object is stored in the cache service before navigating. The route
            // itself carries only the name, route id, tour id and schedule start.
            TourCacheService.ActiveTour = tour;
            // Tours without a start date use the current local time as their schedule start.
            var scheduleStart = tour.TourStartDate.HasValue ? tour.TourStartDate.Value : DateTime.Now;
            // The name is escaped because it becomes a single path segment; a slash in it would
            // otherwise split the route. The start is written as a 14-digit timestamp on a 24-hour
            // clock.
            var route = $"executeTour/{Uri.EscapeDataString(tour.Name)}/{tour.TourRouteId}/{tour.TourId}/{scheduleStart.ToString("yyyyMMddHHmmss")}";
            NavigationManager.NavigateTo(route, forceLoad: false, replace: false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Frame sequence numbers are fixed literals per source position, as Blazor diffing
            // expects. The helpers wrap their output in regions, so their own numbering can start
            // again at zero.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "QUALAVO- Tours")));
            builder.CloseComponent();

            // While busy, only the title and spinner render. The early return also leaves out both
            // modals.
            if (IsBusy)
            {
                builder.OpenComponent<Spinner>(3);
                builder.CloseComponent();
                return;
            }

            // The offline check comes before the clock-in check, so an offline user sees the
            // reconnect message even when IsClockedIn is false.
            if (ConnectivityService?.IsConnected == false)
            {
                builder.AddMarkupContent(4, "<img class=\"mx-auto my-4 d-block\" style=\"width: 140px\" src=\"/images/phoneError.svg\" b-gyeommwatq>\r\n        ");
                builder.AddMarkupContent(5, "<span class=\"mx-auto text-center d-flex fs-14 connectionError\" b-gyeommwatq>Please reconnect to the internet before loading Tours.</span>");
            }
            else if (!IsClockedIn)
            {
                builder.AddMarkupContent(6, "<div class=\"row\" b-gyeommwatq><div class=\"completion-header\" b-gyeommwatq><img class=\"status-icon pb-3\" src=\"/images/phoneError.svg\" b-gyeommwatq>\r\n" +
                                            "                <label class=\"text-danger-darker fw-600\" b-gyeommwatq>Clock-in Required</label></div></div>\r\n        ");
                builder.AddMarkupContent(7, "<label class=\"text-center my-3\" b-gyeommwatq>\r\n" +
                                            "            To see the available Tours, please go back Home and clock-in.\r\n" +
                                            "        </label>\r\n        ");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "text-center");
                builder.AddAttribute(10, CssScope);
                builder.OpenComponent<TelerikButton>(11);
                builder.AddComponentParameter(12, "Class", "btn-secondary pt-4");
                builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/dashboard", forceLoad: false, replace: false)));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, "Back to Home")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(16, "ul");
                builder.AddAttribute(17, "class", "nav nav-pills mx-auto mb-3 bg-white grayBorder");
                builder.AddAttribute(18, CssScope);
                RenderTimingTab(builder, 19, TourTiming.Now, "Now");
                RenderTimingTab(builder, 20, TourTiming.Upcoming, "Upcoming");
                RenderTimingTab(builder, 21, TourTiming.Past, "Past");
                builder.CloseElement();

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "toursPage");
                builder.AddAttribute(24, CssScope);
                // Only the Now list passes canStart as true, so only current tours get a start
                // callback.
                switch (TourTiming)
                {
                    case TourTiming.Upcoming:
                        RenderTourList(builder, 25, UpcomingTours, canStart: false);
                        break;
                    case TourTiming.Past:
                        RenderTourList(builder, 26, PreviousTours, canStart: false);
                        break;
                    case TourTiming.Now:
                    default:
                        RenderTourList(builder, 27, CurrentTours, canStart: true);
                        break;
                }
                builder.CloseElement();
            }

            // Both modals render after the branch chain, so they can appear in any of the three
            // states. Their visibility follows whether TourExpirationDate or TourRangeException is
            // set.
            builder.OpenComponent<TourCompletionDatePassedModal>(59);
            builder.AddComponentParameter(60, "TourCompletionDate", TourExpirationDate);
            builder.AddComponentParameter(61, "IsVisible", TourExpirationDate.HasValue);
            // Clearing the date first hides the modal, and then the lists are reloaded.
            builder.AddComponentParameter(62, "MessageAcknowledged", EventCallback.Factory.Create(this, async () =>
            {
                TourExpirationDate = null;
                await RefreshTours();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TourOutOfRangeModal>(64);
            builder.AddComponentParameter(65, "TourRangeException", TourRangeException);
            builder.AddComponentParameter(66, "IsVisible", TourRangeException != null);
            // This callback only calls ExecuteTour with the tour the modal passes back. Clearing
            // TourRangeException is left to OnClose.
            builder.AddComponentParameter(67, "MessageAcknowledged", EventCallback.Factory.Create<Tour>(this, ExecuteTour));
            builder.AddComponentParameter(68, "OnClose", EventCallback.Factory.Create(this, () => { TourRangeException = null; }));
            builder.CloseComponent();
        }

        private void RenderTimingTab(RenderTreeBuilder builder, int sequence, TourTiming timing, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");
            // Each tab's lambda captures its own timing value. The click only changes TourTiming,
            // and the EventCallback rerenders the page so the list switches.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { TourTiming = timing; }));
            builder.AddAttribute(3, CssScope);
            builder.OpenElement(4, "span");
            // The tab whose timing matches TourTiming at render time gets the active classes.
            builder.AddAttribute(5, "class", "nav-link py-1 my-1" + (TourTiming == timing ? " btn-primary active" : ""));
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderTourList(RenderTreeBuilder builder, int sequence, IEnumerable<TourAvailableV2> tours, bool canStart)
        {
            builder.OpenRegion(sequence);
            // A null list and an empty list both fall through to the empty-state markup.
            if (tours?.Any() == true)
            {
                foreach (var availableTour in tours)
                {
                    // Sequence 0 repeats for each item within the region. No key is set, so Blazor
                    // matches items by position when the list changes.
                    builder.OpenComponent<GuardTour>(0);
                    builder.AddComponentParameter(1, "AvailableTour", availableTour);
                    if (canStart)
                    {
                        // Left unset for the upcoming and past lists, so GuardTour gets no start
                        // callback there.
                        builder.AddComponentParameter(2, "StartTour", EventCallback.Factory.Create<TourAvailableV2>(this, StartTourHandler));
                    }
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(3, EmptyToursMarkup);
            }
            builder.CloseRegion();
        }
    }
}
