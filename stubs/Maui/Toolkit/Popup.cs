// Stand-in for CommunityToolkit.Maui's Popup and Page.ShowPopupAsync: the popup is shown to whoever runs the app
// through Qualavo.Stubs.Maui.DeviceState (its buttons can be pressed there, or it can be dismissed), and
// ShowPopupAsync completes with the result the popup closes with.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Primitives;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : Element
    {
        readonly TaskCompletionSource<object?> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public View? Content { get; set; }
        public LayoutAlignment HorizontalOptions { get; set; } = LayoutAlignment.Center;
        public LayoutAlignment VerticalOptions { get; set; } = LayoutAlignment.Center;

        internal Task<object?> Result => _result.Task;

        public void Close(object? result = null)
        {
            if (_result.TrySetResult(result))
                Qualavo.Stubs.Maui.DeviceState.PopupClosed(this);
        }
    }

    public static class PopupExtensions
    {
        public static Task<object?> ShowPopupAsync(this Page page, Popup popup)
        {
            Qualavo.Stubs.Maui.DeviceState.PopupOpened(popup);
            return popup.Result;
        }
    }
}
