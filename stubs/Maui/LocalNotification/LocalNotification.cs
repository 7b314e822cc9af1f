// Stand-in for Plugin.LocalNotification: keeps the app's scheduled notifications, shows each when its time comes
// (until its auto-cancel time), lists them to whoever runs the app through Qualavo.Stubs.Maui.DeviceState with the
// actions registered for their category, and raises NotificationActionTapped when one (or one of its actions) is
// tapped there. Notifications are allowed (permission granted).
using Plugin.LocalNotification.EventArgs;

namespace Plugin.LocalNotification
{
    /// <summary>
    /// Only two values here; the plugin's enum has more, such as Alarm.
    /// </summary>
    public enum NotificationCategoryType
    {
        None,
        Reminder
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }
        public DateTime? NotifyAutoCancelTime { get; set; }
    }

    public class NotificationAction(int actionId)
    {
        public int ActionId { get; } = actionId;
        public string Title { get; set; } = string.Empty;
    }

    public class NotificationCategory(NotificationCategoryType categoryType)
    {
        public NotificationCategoryType CategoryType { get; } = categoryType;
        public HashSet<NotificationAction> ActionList { get; set; } = [];
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public NotificationCategoryType CategoryType { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string ReturningData { get; set; } = string.Empty;
        public NotificationRequestSchedule Schedule { get; set; } = new();
    }

    public delegate void NotificationActionTappedEventHandler(NotificationActionEventArgs e);

    public interface INotificationService
    {
        event NotificationActionTappedEventHandler NotificationActionTapped;
        Task<bool> Show(NotificationRequest request);
        Task<IList<NotificationRequest>> GetPendingNotificationList();
        Task<IList<NotificationRequest>> GetDeliveredNotificationList();
        Task<bool> AreNotificationsEnabled();
        Task<bool> RequestNotificationPermission();
        bool Clear(params int[] notificationIdList);
        bool ClearAll();
        bool Cancel(params int[] notificationIdList);
        bool CancelAll();
        void RegisterCategoryList(HashSet<NotificationCategory> categoryList);
    }

    public static class LocalNotificationCenter
    {
        public static INotificationService Current { get; } = new NotificationServiceImplementation();
    }

    class NotificationServiceImplementation : INotificationService
    {
        readonly object _lock = new();
        readonly List<NotificationRequest> _pending = [];
        readonly List<NotificationRequest> _delivered = [];
        readonly List<NotificationCategory> _categories = [];
        readonly Timer _timer;

        /// <summary>
        /// Due and expired notifications are found by polling once a second and on each read of
        /// Pending or Delivered, so one can show up to a second after its NotifyTime; the plugin
        /// leaves the timing to the operating system.
        /// </summary>
        public NotificationServiceImplementation() => _timer = new Timer(_ => Refresh(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

        public event NotificationActionTappedEventHandler? NotificationActionTapped;

        public Task<bool> Show(NotificationRequest request)
        {
            lock (_lock)
            {
                Remove(_pending, [request.NotificationId]);
                Remove(_delivered, [request.NotificationId]);
                _pending.Add(request);
            }
            Qualavo.Stubs.Maui.DeviceState.OnChanged();
            Refresh();
            return Task.FromResult(true);
        }

        public Task<IList<NotificationRequest>> GetPendingNotificationList() => Task.FromResult(Pending);

        public Task<IList<NotificationRequest>> GetDeliveredNotificationList() => Task.FromResult(Delivered);

        /// <summary>
        /// Always true in this stub, so the app never sees notifications turned off; the plugin
        /// asks the operating system, and RequestNotificationPermission below grants without any
        /// prompt.
        /// </summary>
        public Task<bool> AreNotificationsEnabled() => Task.FromResult(true);

        public Task<bool> RequestNotificationPermission() => Task.FromResult(true);

        public bool Clear(params int[] notificationIdList) => Change(() => Remove(_delivered, notificationIdList));

        public bool ClearAll() => Change(() => Remove(_delivered, _delivered.Select(n => n.NotificationId).ToArray()));

        public bool Cancel(params int[] notificationIdList) => Change(() => Remove(_pending, notificationIdList) | Remove(_delivered, notificationIdList));

        public bool CancelAll() => Change(() => Remove(_pending, _pending.Select(n => n.NotificationId).ToArray()) | Remove(_delivered, _delivered.Select(n => n.NotificationId).ToArray()));

        public void RegisterCategoryList(HashSet<NotificationCategory> categoryList)
        {
            lock (_lock)
            {
                _categories.RemoveAll(c => categoryList.Any(n => n.CategoryType == c.CategoryType));
                _categories.AddRange(categoryList);
            }
        }

        /// <summary>The action buttons a notification shows: those of its category.</summary>
        internal IList<NotificationAction> Actions(NotificationRequest request)
        {
            lock (_lock) return _categories.Where(c => c.CategoryType == request.CategoryType).SelectMany(c => c.ActionList).ToList();
        }

        internal IList<NotificationRequest> Pending
        {
            get { Refresh(); lock (_lock) return _pending.ToList(); }
        }

        internal IList<NotificationRequest> Delivered
        {
            get { Refresh(); lock (_lock) return _delivered.ToList(); }
        }

        /// <summary>The guard taps a shown notification (or one of its actions).</summary>
        internal bool Tap(int notificationId, int actionId)
        {
            NotificationRequest? request;
            lock (_lock) request = _delivered.FirstOrDefault(n => n.NotificationId == notificationId);
            if (request == null)
                return false;
            NotificationActionTapped?.Invoke(new NotificationActionEventArgs { ActionId = actionId, Request = request });
            return true;
        }

        static bool Remove(List<NotificationRequest> list, int[] ids) => list.RemoveAll(n => ids.Contains(n.NotificationId)) > 0;

        bool Change(Func<bool> change)
        {
            bool changed;
            lock (_lock) changed = change();
            if (changed)
                Qualavo.Stubs.Maui.DeviceState.OnChanged();
            return true;
        }

        // shows the notifications whose time has come and removes those past their auto-cancel time
        void Refresh()
        {
            var now = DateTime.Now;
            bool changed;
            lock (_lock)
            {
                var due = _pending.Where(n => (n.Schedule?.NotifyTime ?? now) <= now).ToList();
                _pending.RemoveAll(due.Contains);
                _delivered.AddRange(due);
                changed = due.Count > 0 | _delivered.RemoveAll(n => n.Schedule?.NotifyAutoCancelTime <= now) > 0;
            }
            if (changed)
                Qualavo.Stubs.Maui.DeviceState.OnChanged();
        }
    }
}

namespace Plugin.LocalNotification.EventArgs
{
    public class NotificationActionEventArgs : System.EventArgs
    {
        public int ActionId { get; set; }
        public NotificationRequest Request { get; set; } = new();
    }
}
