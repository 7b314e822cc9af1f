/*
 * Sends the guard to a pending incident draft or to the cached active tour if there is one, and
 * otherwise picks the earliest upcoming tour, sets TourId and runs the base initialization. When
 * no tour is found, a background loop polls once a minute, under a token from _shiftMonitoringCts.
 * It loads the tour as soon as one appears, or sets _isShiftInactive after 15 minutes. Once that
 * flag is set, later refresh and monitoring calls do nothing. Dispose cancels the running loop and
 * then releases the component's resources.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Serilog.Context;
using Serilog.Events;

namespace Qualavo.Mobile.BasePages
{
    public class Tours : Shared.ViewModels.TourRouteCharactersViewModel
    {
        private const string ProgressPath = "progress";
        private const string IncidentReportPath = "incident";
        private readonly SemaphoreSlim _navigationSemaphore = new(1, 1);
        /// <summary>
        /// Replaced with a new source each time monitoring starts, so Dispose cancels only the loop
        /// started most recently.
        /// </summary>
        private CancellationTokenSource _shiftMonitoringCts = new();
        private DateTime _shiftMonitoringStartTime;
        /// <summary>
        /// Once true it stays true for this instance, because nothing here clears it.
        /// </summary>
        private bool _isShiftInactive;

        [Inject]
        protected NavigationManager? NavigationManager { get; set; }

        [Inject]
        protected IDialogService? DialogService { get; set; }

        [Inject]
        protected IGuardInfoService? GuardInfoService { get; set; }

        [Inject]
        protected IEventService? EventService { get; set; }

        [Inject]
        protected ILogger<Tours>? Logger { get; set; }

        [Inject]
        protected IDynamicQuestionService? DynamicQuestionService { get; set; }

        [Inject]
        protected IBackgroundTaskService? BackgroundService { get; set; }

        [Inject]
        protected IConnectivityService? ConnectivityService { get; set; }

        [Inject]
        protected IToursService? ToursService { get; set; }

        [Inject]
        protected ITourCacheService? TourCacheService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            IsBusy = true;
            var incidentDraft = GuardInfoService.GetIncidentDraft();

            // A saved incident draft wins over any tour, so the guard goes back to the incident
            // form before the tour data is loaded.
            if (incidentDraft is not null)
            {
                NavigationManager.NavigateTo("/Incident");
                return;
            }

            var activeTour = TourCacheService.ActiveTour;
            if (activeTour != null)
            {
                // EscapeDataString keeps a name such as "Night Patrol" in one route segment as
                // "Night%20Patrol". The start time is written as 14 digits from year to second,
                // and the current local time is used when the tour has no start date.
                NavigationManager.NavigateTo($"executeTour/{Uri.EscapeDataString(activeTour.Name)}/{activeTour.TourRouteId}/{activeTour.TourId}/{(activeTour.TourStartDate ?? DateTime.Now):yyyyMMddHHmmss}");
                return;
            }

            var nextTour = await GetNextTour();
            // With no tour there is nothing to initialize, so only the background poll is started
            // and IsBusy is left as it is.
            if (nextTour == null)
            {
                await MonitorShiftIfNoTour();
                return;
            }

            try
            {
                TourId = nextTour.TourId;
            }
            catch (Exception ex)
            {
                Logger?.LogAdaptive(ex, "An error occurred while starting a tour. {Message}", ex.Message);
            }

            await base.OnInitializedAsync();
            await MonitorShiftIfNoTour();
            await RefreshData();
            IsBusy = false;
        }

        private async Task RefreshData()
        {
            if (_isShiftInactive)
            {
                return;
            }

            var nextTour = await GetNextTour();
            if (nextTour is null)
            {
                ShowShiftInactive();
            }
        }


        private async Task MonitorShiftIfNoTour()
        {
            // Starts no loop once the shift is marked inactive, and none while a tour is
            // available.
            if ((await GetNextTour()) is null && !_isShiftInactive)
            {
                _shiftMonitoringCts = new CancellationTokenSource();
                // The loop is not awaited, so initialization finishes at once while the poll runs
                // in the background.
                _ = MonitorShift(_shiftMonitoringCts.Token);
            }
        }

        private async Task MonitorShift(CancellationToken cancellationToken)
        {
            _shiftMonitoringStartTime = DateTime.UtcNow;

            while (!cancellationToken.IsCancellationRequested)
            {
                // Cancelling the token makes Task.Delay throw OperationCanceledException, which
                // ends the loop, and nothing awaits the discarded task.
                await Task.Delay(TimeSpan.FromMinutes(1), cancellationToken);

                // The time is checked before polling. With a start at 10:00 UTC, the check made
                // near 10:15 finds 15 minutes elapsed and stops without asking for tours again.
                if ((DateTime.UtcNow - _shiftMonitoringStartTime).TotalMinutes >= 15)
                {
                    ShowShiftInactive();
                    return;
                }

                var nextTour = await GetNextTour();
                if (nextTour is not null)
                {
                    // These are the same steps the success path of OnInitializedAsync takes once a
                    // tour is known.
                    TourId = nextTour.TourId;
                    await base.OnInitializedAsync();
                    await RefreshData();
                    IsBusy = false;
                    return;
                }
            }
        }

        // The next tour is the earliest of the upcoming tours the tours service holds for the schedule.
        private async Task<TourAvailableV2?> GetNextTour() =>
            (await ToursService.GetUpcomingToursAsync()).OrderBy(tours => tours.Key).FirstOrDefault()?.FirstOrDefault();

        private void ShowShiftInactive()
        {
            _isShiftInactive = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Cancelling before disposing stops the monitoring loop from waking up on a source
            // that has already been disposed.
            _shiftMonitoringCts?.Cancel();
            _shiftMonitoringCts?.Dispose();
            _navigationSemaphore?.Dispose();
            FileService?.ClearTemporaryDirectory();

            base.Dispose(disposing);
        }
    }
}
