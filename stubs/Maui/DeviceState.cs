// Stand-in for the phone itself: the readings and answers that a device and its user give the MAUI parts
// (GPS position, network, the barcode in front of the camera, an NFC tag tap, a photo, answers to native
// alerts and popups, tapping a notification). Whoever runs the app sets them here through the MAUI host
// stand-in; Changed tells the host that something now waits for the user (alert, popup, camera, scan, NFC).
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;
using Plugin.NFC;
using SkiaSharp;
using ZXing.Net.Maui.Controls;

namespace Qualavo.Stubs.Maui;

public enum PhotoSource
{
    Camera,
    Gallery
}

/// <summary>A native alert waiting for an answer: Accept is null for a plain message with one (Cancel) button.</summary>
public class PendingAlert(string title, string message, string? accept, string cancel)
{
    internal readonly TaskCompletionSource<bool> Answer = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public string Title { get; } = title;
    public string Message { get; } = message;
    public string? Accept { get; } = accept;
    public string Cancel { get; } = cancel;
}

public static class DeviceState
{
    static readonly object Lock = new();
    static readonly List<PendingAlert> OpenAlerts = [];
    static readonly List<Popup> OpenPopups = [];
    static NetworkAccess _networkAccess = NetworkAccess.Internet;
    static (PhotoSource Source, TaskCompletionSource<FileResult?> Result)? _photoRequest;

    /// <summary>Something the host shows changed: an alert, popup, camera or scan waits, NFC/GPS listening, notifications.</summary>
    public static event Action? Changed;

    internal static void OnChanged() => Changed?.Invoke();

    /// <summary>The app's "main thread" (e.g. the Blazor circuit's context); null: work runs on the calling thread.</summary>
    public static SynchronizationContext? MainThreadContext { get; set; }

    #region GPS

    /// <summary>The current GPS fix (default: lower Manhattan, 5 m accuracy).</summary>
    public static Location Position { get; private set; } = new(40.7128, -74.0060) { Accuracy = 5 };

    public static bool IsGpsListening => Geolocation.Default.IsListeningForeground;

    /// <summary>The device moves: the new fix goes to the app while it listens.</summary>
    public static void SetPosition(double latitude, double longitude, double accuracy = 5, double? altitude = null)
    {
        Position = new Location(latitude, longitude) { Accuracy = accuracy, Altitude = altitude };
        ((GeolocationImplementation)Geolocation.Default).RaiseLocationChanged(Position);
        OnChanged();
    }

    /// <summary>The receiver loses its fix: listening fails with PositionUnavailable.</summary>
    public static void GpsUnavailable() => ((GeolocationImplementation)Geolocation.Default).RaiseListeningFailed(GeolocationError.PositionUnavailable);

    #endregion

    #region Network

    public static NetworkAccess NetworkAccess
    {
        get => _networkAccess;
        set
        {
            if (_networkAccess == value)
                return;
            _networkAccess = value;
            ((ConnectivityImplementation)Connectivity.Current).RaiseConnectivityChanged();
            OnChanged();
        }
    }

    #endregion

    #region Camera barcode reader and NFC

    /// <summary>A barcode reader is on screen and detecting.</summary>
    public static bool IsScanning => Readers().Any(r => r.IsDetecting);

    /// <summary>The camera sees a barcode: true when a detecting reader reported it.</summary>
    public static bool ShowBarcode(string value) => Readers().Aggregate(false, (seen, reader) => reader.See(value) | seen);

    public static bool IsNfcListening => CrossNFC.Current.IsListening;

    /// <summary>An NFC tag whose text record is message touches the phone: true when the app was listening.</summary>
    public static bool TapNfcTag(string message) => ((NFCImplementation)CrossNFC.Current).Read(message);

    static List<CameraBarcodeReaderView> Readers()
    {
        static IEnumerable<View> Tree(View? view) =>
            view == null ? [] : view is Layout layout ? layout.Children.SelectMany(Tree).Prepend(view) : [view];
        lock (Lock)
            return OpenPopups.SelectMany(p => Tree(p.Content)).OfType<CameraBarcodeReaderView>().ToList();
    }

    #endregion

    #region Photos

    /// <summary>The camera (or gallery) is open and waits for a photo.</summary>
    public static PhotoSource? PhotoRequested => _photoRequest?.Source;

    internal static Task<FileResult?> RequestPhoto(PhotoSource source)
    {
        var request = (source, new TaskCompletionSource<FileResult?>(TaskCreationOptions.RunContinuationsAsynchronously));
        lock (Lock)
        {
            _photoRequest?.Result.TrySetResult(null);
            _photoRequest = request;
        }
        OnChanged();
        return request.Item2.Task;
    }

    /// <summary>A photo is taken (or picked): the given image file content, or a blank placeholder JPEG.</summary>
    public static void TakePhoto(byte[]? image = null)
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qualavo-camera")).FullName;
        var path = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss_fff}.jpg");
        if (image != null)
            File.WriteAllBytes(path, image);
        else
        {
            using var placeholder = new SKBitmap(640, 480);
            placeholder.Erase(SKColors.LightGray);
            using var file = File.Create(path);
            placeholder.Encode(file, SKEncodedImageFormat.Jpeg, 75);
        }
        EndPhotoRequest(new FileResult(path, "image/jpeg"));
    }

    /// <summary>The camera (or gallery) is closed without a photo.</summary>
    public static void CancelPhoto() => EndPhotoRequest(null);

    static void EndPhotoRequest(FileResult? photo)
    {
        TaskCompletionSource<FileResult?>? result;
        lock (Lock)
        {
            result = _photoRequest?.Result;
            _photoRequest = null;
        }
        OnChanged();
        result?.TrySetResult(photo);
    }

    #endregion

    #region Alerts and popups

    /// <summary>Native alerts waiting for an answer, oldest (the one on screen) first.</summary>
    public static IReadOnlyList<PendingAlert> Alerts
    {
        get { lock (Lock) return OpenAlerts.ToList(); }
    }

    internal static Task<bool> ShowAlert(string title, string message, string? accept, string cancel)
    {
        var alert = new PendingAlert(title, message, accept, cancel);
        lock (Lock)
            OpenAlerts.Add(alert);
        OnChanged();
        return alert.Answer.Task;
    }

    /// <summary>The alert on screen is answered with its accept (true) or cancel (false) button.</summary>
    public static bool AnswerAlert(bool accept)
    {
        PendingAlert? alert;
        lock (Lock)
        {
            alert = OpenAlerts.FirstOrDefault();
            if (alert != null)
                OpenAlerts.Remove(alert);
        }
        OnChanged();
        return alert?.Answer.TrySetResult(accept && alert.Accept != null) ?? false;
    }

    /// <summary>Open popups, the one on top last.</summary>
    public static IReadOnlyList<Popup> Popups
    {
        get { lock (Lock) return OpenPopups.ToList(); }
    }

    /// <summary>The texts of the buttons on the popup on top.</summary>
    public static IReadOnlyList<string> PopupButtons => Buttons().Select(b => b.Text ?? string.Empty).ToList();

    /// <summary>A button of the popup on top is pressed: true when one has that text.</summary>
    public static bool PressPopupButton(string text)
    {
        var button = Buttons().FirstOrDefault(b => b.Text == text);
        button?.SendClicked();
        return button != null;
    }

    /// <summary>The user taps outside the popup on top: it closes without a result.</summary>
    public static void DismissPopup() => Popups.LastOrDefault()?.Close();

    internal static void PopupOpened(Popup popup)
    {
        lock (Lock)
            OpenPopups.Add(popup);
        OnChanged();
    }

    internal static void PopupClosed(Popup popup)
    {
        lock (Lock)
            OpenPopups.Remove(popup);
        OnChanged();
    }

    static List<Button> Buttons()
    {
        static IEnumerable<View> Tree(View? view) =>
            view == null ? [] : view is Layout layout ? layout.Children.SelectMany(Tree).Prepend(view) : [view];
        return Tree(Popups.LastOrDefault()?.Content).OfType<Button>().ToList();
    }

    #endregion

    #region Notifications

    /// <summary>Scheduled local notifications not yet shown.</summary>
    public static IList<NotificationRequest> PendingNotifications => ((NotificationServiceImplementation)LocalNotificationCenter.Current).Pending;

    /// <summary>Local notifications shown in the notification drawer.</summary>
    public static IList<NotificationRequest> ShownNotifications => ((NotificationServiceImplementation)LocalNotificationCenter.Current).Delivered;

    /// <summary>The action buttons of a notification (those registered for its category).</summary>
    public static IList<NotificationAction> NotificationActions(NotificationRequest notification) =>
        ((NotificationServiceImplementation)LocalNotificationCenter.Current).Actions(notification);

    /// <summary>A shown notification is tapped (actionId: the tapped action; default the notification's own id).</summary>
    public static bool TapNotification(int notificationId, int? actionId = null) =>
        ((NotificationServiceImplementation)LocalNotificationCenter.Current).Tap(notificationId, actionId ?? notificationId);

    #endregion
}
