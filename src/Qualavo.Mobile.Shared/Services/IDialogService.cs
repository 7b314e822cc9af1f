/*
 * Shows alerts, confirmations and toasts to the user.
 */
namespace Qualavo.Mobile.Shared.Services;
public interface IDialogService
{
  Task AlertAsync(string title, string message);
  Task ErrorAlertAsync(string message);
  Task LoginFailedAlertAsync(string message);
  Task ConnectivityAlertAsync(string message);
  Task PunchFailedAlertAsync();
  Task LocationPermissionAlertAsync();
  void Toast(string message);
  /// <summary>
  /// Raised with the message text so that a view can display the toast.
  /// </summary>
  public event EventHandler<string> ToastCalled;
  Task<bool> ConfirmAsync(string prompt, string title);
}
