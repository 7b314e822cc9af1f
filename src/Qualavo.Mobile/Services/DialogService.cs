/*
 * Shows alerts and confirmations on the application's current main page, with fixed titles and
 * messages for common failures, and hands toast messages on to whatever subscribes to ToastCalled.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Qualavo.Mobile.Shared.Services;

namespace Qualavo.Mobile.Services;

internal class DialogService : IDialogService
{
    public async Task AlertAsync(string title, string message)
    {
        // With no main page the alert is skipped and the task completes without showing anything.
        if (Application.Current?.MainPage is Page page)
            await page.DisplayAlert(title, message, "OK");
    }
    public async Task ErrorAlertAsync(string message) => await AlertAsync("Error", message);

    public async Task LoginFailedAlertAsync(string message) => await AlertAsync("Login Failed", message);

    public async Task ConnectivityAlertAsync(string message) => await AlertAsync("Check Internet Connectivity", message);

    public async Task PunchFailedAlertAsync() => await ConnectivityAlertAsync("There was an error registering your punch. Please check your internet connection, log out, and try again.");

    public async Task LocationPermissionAlertAsync() => await AlertAsync("Please Allow Location Permission", "Please go into your phone's settings for this app and set the location permission to 'always' or 'when in use' to log into this shift");

    public async Task<bool> ConfirmAsync(string prompt, string title)
    {
        // Returns true without asking when there is no main page, so callers go ahead as if
        // confirmed; otherwise true means OK was tapped.
        return Application.Current?.MainPage == null || await Application.Current.MainPage.DisplayAlert(title, prompt, "OK", "Cancel");
    }

    public void Toast(string message)
    {
        ToastCalled?.Invoke(this, message);
    }

    public event EventHandler<string>? ToastCalled;
}
