/*
 * Draws a slide-to-act control whose JavaScript side calls back into .NET to raise a clock-in,
 * clock-out or check-in event. After the first render, the component registers itself with the
 * script and starts the sliders. When a next check-in time is given, a one-minute timer switches
 * the slider to check-in mode once that time is within five minutes. Both invokable methods share
 * one flag, so only the first slide per instance raises ClockOutTapped.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Qualavo.Mobile.Shared.Models;
using System;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared;

public class ClockOutSlider : ComponentBase, IDisposable
{
    [Parameter] public EventCallback<ClockingTypeEnum> ClockOutTapped { get; set; }
    [Parameter] public bool IsClockedIn { get; set; } = false;
    [Parameter] public DateTime? NextCheckInTimeUtc { get; set; }
    [Parameter] public ClockingTypeEnum? ClockTypeOverride { get; set; }
    private bool IsCheckIn => ClockTypeOverride is not null && ClockTypeOverride == ClockingTypeEnum.CheckIn;
    [Inject] private IJSRuntime JsRuntime { get; set; } = null!;

    /// <summary>
    /// Nothing here clears this flag, so after the first slide, any later call from either
    /// invokable method raises no event.
    /// </summary>
    private bool ClockCheckInCalled { get; set; }

    private System.Timers.Timer? Timer { get; set; }

    private DotNetObjectReference<ClockOutSlider>? DotNetObject { get; set; }

    [JSInvokable]
    public async Task<bool> ClockInOut()
    {
        // Repeated calls report the current state unchanged instead of raising the callback again.
        if (ClockCheckInCalled)
        {
            return IsClockedIn;
        }

        ClockCheckInCalled = true;
        // An override wins. Otherwise, the type comes from the current state: IsClockedIn true
        // gives ClockOut, and the method returns false as the expected new state.
        var clockingType = ClockTypeOverride ?? (IsClockedIn ? ClockingTypeEnum.ClockOut : ClockingTypeEnum.ClockIn);
        await ClockOutTapped.InvokeAsync(clockingType);
        return !IsClockedIn;
    }

    [JSInvokable]
    public async Task CheckIn()
    {
        if (!ClockCheckInCalled)
        {
            ClockCheckInCalled = true;
            await ClockOutTapped.InvokeAsync(ClockingTypeEnum.CheckIn);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Registration waits for the first render so that the script finds the slider markup.
            // The reference is released in Dispose.
            DotNetObject = DotNetObjectReference.Create(this);
            await JsRuntime.InvokeVoidAsync("QualavoSlider.setDotnetObject", DotNetObject);
            await JsRuntime.InvokeVoidAsync("QualavoSlider.initializeSliders");
            await base.OnAfterRenderAsync(firstRender);
        }
    }

    protected override void OnInitialized()
    {
        if (NextCheckInTimeUtc.HasValue)
        {
            // Evaluates the slider once immediately, then again every 60000 ms (one minute).
            UpdateCheckInSliderAsync(null, null);
            Timer = new System.Timers.Timer(60000);
            Timer.Elapsed += UpdateCheckInSliderAsync;
            Timer.Enabled = true;
        }
        base.OnInitialized();
    }

    /// <summary>
    /// This is async void because it matches the timer's event-handler signature. Elapsed runs off
    /// the renderer's context, hence InvokeAsync around StateHasChanged.
    /// </summary>
    private async void UpdateCheckInSliderAsync(object? sender, EventArgs? e)
    {
        // For example, a check-in due at 10:00 UTC counts as due at 09:56, because 09:56 plus five
        // minutes is 10:01. A null time compares false.
        bool checkInDue = NextCheckInTimeUtc <= DateTime.UtcNow.AddMinutes(5);
        bool canShowCheckIn = ClockTypeOverride is null || ClockTypeOverride == ClockingTypeEnum.CheckIn;
        if (checkInDue != IsCheckIn && canShowCheckIn)
        {
            ClockTypeOverride = ClockingTypeEnum.CheckIn;
            await InvokeAsync(StateHasChanged);
        }
    }

    void IDisposable.Dispose()
    {
        Timer?.Dispose();
        DotNetObject?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Check-in takes precedence. Otherwise, clock-out shows for a ClockOut override, or for no
        // override while clocked in. With no override and not clocked in, the result is "clockIn"
        // and "clock-in".
        bool showClockOut = ClockTypeOverride == ClockingTypeEnum.ClockOut || (ClockTypeOverride is null && IsClockedIn);
        string sliderClass = IsCheckIn ? "checkIn" : showClockOut ? "clockOut" : "clockIn";
        string sliderText = IsCheckIn ? "check-in" : showClockOut ? "clock-out" : "clock-in";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "slider " + sliderClass);
        builder.AddAttribute(2, "b-xtrjtrphqt");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "textRight");
        builder.AddAttribute(5, "b-xtrjtrphqt");
        builder.AddMarkupContent(6, "\r\n        Slide to  ");
        builder.AddContent(7, sliderText);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n    ");
        builder.AddMarkupContent(9, "<div class=\"textLeft\" b-xtrjtrphqt>\r\n        Release\r\n    </div>\r\n    ");
        builder.AddMarkupContent(10, "<div class=\"knob-container\" b-xtrjtrphqt><div class=\"knob\" b-xtrjtrphqt><img class=\"swipe\" src=\"/images/chevron-right-solid.svg\" b-xtrjtrphqt></div></div>");
        builder.CloseElement();
        // The result div sits outside the slider element, as a sibling.
        builder.AddMarkupContent(11, "\r\n<div id=\"result\" b-xtrjtrphqt></div>");
    }
}
