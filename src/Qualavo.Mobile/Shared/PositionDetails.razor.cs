/*
 * Holds a post's officer, status, schedule and location parameters and keeps a live tardy
 * duration. A one-second timer, started in OnInitialized, recomputes TardyTime and re-renders.
 * StatusClass maps PostStatus to a style class, and a toggle plus a two-entry value list select
 * site instructions or post orders.
 */
using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.Models;
using Telerik.SvgIcons;

namespace Qualavo.Mobile.Shared;

public partial class PositionDetails : ComponentBase
{
    [Parameter] public string OfficerName { get; set; }
    [Parameter] public PostStatusEnum PostStatus { get; set; }
    [Parameter] public string Pin { get; set; }
    [Parameter] public string Schedule { get; set; }
    [Parameter] public string LocationName { get; set; }
    [Parameter] public string AddressLineOne { get; set; }
    [Parameter] public string CityStateZip { get; set; }
    [Parameter] public DateTime? LastCheckInTimeLocal { get; set; }
    [Parameter] public DateTime? StartTimeUtc { get; set; }
    [Parameter] public EventCallback ChangePin { get; set; }
    [Parameter] public string SiteInstructions { get; set; }
    [Parameter] public List<string>? PostOrders { get; set; }

    private TimeSpan? TardyTime { get; set; }
    private bool ShowOfficerInstructions { get; set; }
    
    /// <summary>
    /// Ticks every 1000 ms, but raises Elapsed only after OnInitialized sets Enabled.
    /// </summary>
    private System.Timers.Timer Timer { get; set; } = new System.Timers.Timer(1000);

    protected override void OnInitialized()
    {
        base.OnInitialized();

        Timer.Elapsed += (sender, e) =>
        {
            // Elapsed fires on a thread-pool thread, so the state change and StateHasChanged are
            // marshalled through InvokeAsync.
            InvokeAsync(() =>
            {
                // Example: Tardy with start 10:00 UTC and now 10:07:30 gives 00:07:30; any other
                // status or a missing start clears it.
                TardyTime = PostStatus == PostStatusEnum.Tardy && StartTimeUtc.HasValue
                    ? DateTime.UtcNow.Subtract(StartTimeUtc.Value)
                    : null;

                StateHasChanged();
            });
        };

        Timer.Enabled = true;
    }

    /// <summary>
    /// Unlisted statuses, Tardy among them, fall to dangerStatus.
    /// </summary>
    private string StatusClass =>
        PostStatus switch
        {
            PostStatusEnum.Incident => "secondaryStatus",
            PostStatusEnum.ClockedIn => "primaryStatus",
            PostStatusEnum.ClockedOut or
                PostStatusEnum.CheckedIn => "successStatus",
            _ => "dangerStatus"
        };

    private void ToggleShowOfficerInstructions()
    {
        ShowOfficerInstructions = !ShowOfficerInstructions;
    }

    private string OfficerInstructionsDropDownValue { get; set; } = "Site Instructions";
    private string[] _officerInstructionsDropDownValues = new string[] { "Site Instructions", "Post Orders" };
}
