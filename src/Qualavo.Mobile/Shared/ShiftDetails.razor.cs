/*
 * Shows a shift summary panel built from a list of clock punches: previous clock-out, current or
 * last clock-in, time on post and time until the next status check-in. A one-second timer, started
 * at initialisation and aligned to the next whole UTC second, recomputes the counters on the
 * dispatcher and then re-renders. For employees, time on post adds the current stint to a cached
 * sum of earlier Out/In pairs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Shared.Lists;

namespace Qualavo.Mobile.Shared
{
    public class ShiftDetails : ComponentBase, IDisposable
    {
        [Parameter] public bool IsEmployee { get; set; }
        [Parameter] public DateTime? NextCheckInTimeUtc { get; set; }
        [Parameter] public required List<GetPinInfoResponse.ClockClass> AllClocks { get; set; }
        
        /// <summary>
        /// The first non-status-check In in AllClocks is taken as the latest one, so the list is
        /// read as newest first.
        /// </summary>
        private GetPinInfoResponse.ClockClass? LastClockIn => AllClocks?.FirstOrDefault(c => c.Type == GetPinInfoResponse.ClockTypeEnum.In && !c.IsStatusCheck);
        private TimeSpan CheckInTimeRemaining { get; set; }
        /// <summary>
        /// Zero when the last clock-in has no UTC time, or for an employee whose previous clock-out
        /// is later than that clock-in; otherwise it is now minus the clock-in. A null on either
        /// side of &gt; yields false.
        /// </summary>
        private TimeSpan CurrentTimeOnPost => LastClockIn?.TimeUtc == null || IsEmployee && PreviousClockOut > LastClockIn.TimeLocal ? default : DateTime.UtcNow.Subtract(LastClockIn.TimeUtc.Value);
        private DateTime? PreviousClockOut => AllClocks?.FirstOrDefault(c => c.Type == GetPinInfoResponse.ClockTypeEnum.Out)?.TimeLocal;
        private readonly string _hoursMinutesFormat = "h:mm tt";
        private readonly string _hoursMinutes = "h'h '%m'm'";
        private readonly string _minutesSeconds = "%m'm '%s's'";
        private readonly string _secondsOnly = "%s's'";
        private readonly string _minutesLong = "%m' minutes'";
        
        private string NextCheckInText
        {
            get
            {
                if (!NextCheckInTimeUtc.HasValue) return string.Empty;

                // The format follows the largest non-zero unit: 1h05m left gives "In 1h 5m", 2m30s
                // gives "In 2m 30s" and 45s gives "In 45s".
                if (CheckInTimeRemaining.TotalSeconds > 0) return $"In {CheckInTimeRemaining.ToString(CheckInTimeRemaining.Hours > 0 ? _hoursMinutes : CheckInTimeRemaining.Minutes > 0 ? _minutesSeconds : _secondsOnly)}";
                // From exactly due until just under a minute overdue, the text is "Now".
                if (CheckInTimeRemaining.TotalSeconds > -60) return "Now";

                // The parts of a negative span are negative, hence Math.Abs. Custom TimeSpan
                // formats print no sign, so being 5 minutes late reads "Late by 5m 0s".
                return $"Late by {CheckInTimeRemaining.ToString(Math.Abs(CheckInTimeRemaining.Hours) > 0 ? _hoursMinutes : _minutesSeconds)}";
            }
        }

        private TimeSpan? TimeOnPost { get; set; }
        private string TimeOnPostText
        {
            get
            {
                if (!TimeOnPost.HasValue) return string.Empty;
                
                var minutes = TimeOnPost.Value.TotalMinutes;

                // Examples: 0.5 min gives "< 1 minute", 1.4 gives "1 minute", 45.7 gives "45
                // minutes" and 90 gives "1h 30m".
                if (minutes < 1) return "< 1 minute";
                if (minutes < 2) return "1 minute";
                if (minutes < 60) return TimeOnPost.Value.ToString(_minutesLong);

                return TimeOnPost.Value.ToString(_hoursMinutes);
            }
        }

        private TimeSpan? _pastTimeOnPost;

        private TimeSpan PastTimeOnPost
        {
            get
            {
                // The cached total is reused on every timer tick until OnParametersSet clears it.
                // The empty-list and non-employee cases return zero without caching.
                if (_pastTimeOnPost != null) return _pastTimeOnPost.Value;
                if (AllClocks == null || !AllClocks.Any() || !IsEmployee) return default;

                var timeOnPost = new TimeSpan();
                int startIndex = 0;

                // Each pass pairs an Out with the next non-status-check In after it and adds Out
                // minus In. For [Out 17:00, In 13:00, Out 12:00, In 09:00] it adds 4h, then 3h,
                // for 7h in all. A missing Out or In ends the loop.
                while (startIndex < AllClocks.Count)
                {
                    var clockOut = AllClocks.Where((punch, index) => index >= startIndex && punch.Type == GetPinInfoResponse.ClockTypeEnum.Out).FirstOrDefault();
                    if (clockOut == null) break;

                    startIndex = AllClocks.IndexOf(clockOut) + 1;

                    var correspondingClockIn = AllClocks.Where((punch, index) => index >= startIndex && punch.Type == GetPinInfoResponse.ClockTypeEnum.In && punch.IsStatusCheck == false).FirstOrDefault();
                    if (correspondingClockIn == null) break;

                    timeOnPost += clockOut.TimeUtc!.Value - correspondingClockIn.TimeUtc!.Value;
                }

                _pastTimeOnPost = timeOnPost;
                return timeOnPost;
            }
        }
        
        private System.Timers.Timer? Timer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The check against true covers both null and empty lists, which render nothing.
            if (AllClocks?.Any() != true) return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bannerInfo w-100 mt-3 p-3");

            builder.OpenComponent<ShiftDetailRow>(2);
            builder.AddAttribute(3, "Label", "Previous clock-out");
            builder.AddAttribute(4, "Content", PreviousClockOut?.ToString(_hoursMinutesFormat));
            builder.AddAttribute(5, "RowClass", "pb-2");
            builder.CloseComponent();

            builder.OpenComponent<ShiftDetailRow>(6);
            builder.AddAttribute(7, "Label", IsEmployee ? "Current clock-in" : "Last clock-in");
            builder.AddAttribute(8, "Content", LastClockIn?.TimeLocal?.ToString(_hoursMinutesFormat));
            builder.AddAttribute(9, "RowClass", "pb-2");
            builder.CloseComponent();

            builder.OpenComponent<ShiftDetailRow>(10);
            builder.AddAttribute(11, "Label", IsEmployee ? "Time on post" : "Time on shift");
            builder.AddAttribute(12, "Content", TimeOnPostText);
            builder.AddAttribute(13, "RowClass", "pb-2");
            builder.CloseComponent();

            builder.OpenComponent<ShiftDetailRow>(14);
            builder.AddAttribute(15, "Label", "Next status check-in");
            builder.AddAttribute(16, "Content", NextCheckInText);
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            StartCounterUpdate();
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            // Clears the cached past total, so new AllClocks or IsEmployee values are summed
            // afresh on the next tick.
            _pastTimeOnPost = null;
            base.OnParametersSet();
        }

        private async void StartCounterUpdate()
        {
            Timer = new System.Timers.Timer(1000);
            Timer.Elapsed += UpdateCounters;
            // Waits until the next whole UTC second so ticks land near second boundaries: at .250
            // it waits 750 ms. Timer is checked again because Dispose may set it to null during
            // the wait.
            await Task.Delay(1000 - DateTime.UtcNow.Millisecond);
            if (Timer != null) Timer.Enabled = true;
        }

        private async void UpdateCounters(object? sender, EventArgs e)
        {
            // Elapsed runs off the renderer's thread, so state changes and StateHasChanged go
            // through InvokeAsync.
            if (NextCheckInTimeUtc == null && AllClocks?.Any() != true) return;
            await InvokeAsync(() =>
            {
                if (LastClockIn?.TimeUtc != null) TimeOnPost = CurrentTimeOnPost + PastTimeOnPost;
                if (NextCheckInTimeUtc != null) CheckInTimeRemaining = NextCheckInTimeUtc.Value.Subtract(DateTime.UtcNow);

                StateHasChanged();
            });
        }

        void IDisposable.Dispose()
        {
            Timer?.Stop();
            Timer?.Dispose();
            // Setting Timer to null stops a still-pending StartCounterUpdate from enabling it
            // after disposal.
            Timer = null;
        }
    }
}
