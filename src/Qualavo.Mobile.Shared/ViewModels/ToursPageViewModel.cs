/*
 * Decides whether the tours page should prompt the user to clock in, from clock-in status and
 * whether attendance verification is required.
 */
using Qualavo.Mobile.Shared.Helpers.Interfaces;
using Qualavo.Mobile.Shared.Services;
using PropertyChanged;

namespace Qualavo.Mobile.Shared.ViewModels;

/// <summary>
/// The attribute adds property-change notification, so the page sees ShouldClockIn update.
/// </summary>
[AddINotifyPropertyChangedInterface]
public class ToursPageViewModel
{
    private readonly IClockInStatusHelper _clockInStatusHelper;
    private readonly IGuardInfoService _guardInfoService;
    /// <summary>
    /// Stays true until InitializeAsync finishes.
    /// </summary>
    public bool ShouldClockIn { get; private set; } = true;

    public ToursPageViewModel(
        IClockInStatusHelper clockInStatusHelper,
        IGuardInfoService guardInfoService)
    {
        _clockInStatusHelper = clockInStatusHelper;
        _guardInfoService = guardInfoService;
    }

    public async Task InitializeAsync()
    {
        ShouldClockIn = await CheckShouldClockIn();
    }

    public async Task<bool> CheckShouldClockIn()
    {
        var isClockedIn = await _clockInStatusHelper.CheckIfClockedIn();
        var shouldVerify = await IsWorkOrderVerificationRequiredAsync();

        // Example: not clocked in and verification required gives true; clocked in, or
        // verification not required, gives false.
        if (isClockedIn || !shouldVerify)
        {
            return false;
        }

        return true;
    }

    private async Task<bool> IsWorkOrderVerificationRequiredAsync()
    {
        var info = await _guardInfoService.GetPinInfoAsync(false);
        // Missing pin info is treated as requiring verification.
        return info == null || info.AttendanceVerificationRequired;
    }
}
