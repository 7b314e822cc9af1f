using Microsoft.AspNetCore.Components;
using Plugin.LocalNotification;
using Plugin.LocalNotification.EventArgs;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace Qualavo.Mobile.Services
{
    /// <summary>
    /// Schedules local reminders for upcoming tours; tapping action 100 opens the tours page.
    /// </summary>
    public class QualavoNotificationService: IQualavoNotificationService, IDisposable
    {
        /// <summary>
        /// Starts at 0 for each instance; every scheduled reminder takes the next value, the first
        /// being 1.
        /// </summary>
        private int LastNotificationId { get; set; }
        
        private ILogger _logger;
        private NavigationManager _navigationManager;
        private IToursService _toursService;

        public QualavoNotificationService(IToursService toursService, NavigationManager navigationManager, ILogger<QualavoNotificationService> logger)
        {
            _logger = logger;
            _toursService = toursService;
            _navigationManager = navigationManager;
            
            LastNotificationId = 0;
            LocalNotificationCenter.Current.NotificationActionTapped += Current_NotificationActionTapped;
        }

        /// <summary>
        /// Nothing is scheduled while any notification is pending, so repeat calls add no
        /// duplicates and new tours wait until the queue is empty.
        /// </summary>
        public async Task ScheduleToursReminders()
        {
            // if any notification is already scheduled or if permissions aren't granted, exit
            if (((await LocalNotificationCenter.Current.GetPendingNotificationList()).Any()) || !(await HasNotificationPermissions()))
            {
                return;
            }
            
            // Check if we have any tours available
            var upcomingTours = (await _toursService.GetUpcomingToursAsync())?.ToList();
            if (upcomingTours == null || upcomingTours.Count == 0)
            {
                return;
            }

            try
            {
                foreach (var toursGroup in upcomingTours)
                {
                    // Each group's first tour supplies the times and starting point; groups of two
                    // or more get plural wording.
                    var tour = toursGroup.First();
                    var hasMany = toursGroup.Count() > 1;
                    
                    // Tours without an end time get no reminders.
                    if (tour.EndTimeLocal != null)
                    {
                        // Time left after the first 5 minutes, e.g. start 9:00, end 10:00 gives 55
                        // minutes.
                        TimeSpan remainingTime = tour.EndTimeLocal.Value.Subtract(tour.StartTimeLocal.AddMinutes(5));
                        
                        await ScheduleTourReminders(hasMany, tour.TourRouteId.ToString(), tour.StartTimeLocal, remainingTime, tour.StartingPoint);
                    }
                }
            }
            catch (Exception e)
            {
                // One failed reminder ends the whole loop; reminders already scheduled stay, the
                // rest are skipped.
                _logger.LogInformation(e, e.Message);
            }
        }

        private async Task ScheduleTourReminders(
            bool hasMany, 
            string id, 
            DateTime startDate, 
            TimeSpan remainingTime,
            string startingPoint)
        {
            // The starting location is left out for groups, since one location would not fit every
            // tour.
            var locationInfo = hasMany ? "" : $" Your starting location is {startingPoint}.";

            // The text says 10 minutes; keep it in step with the -10 offset.
            await ScheduleReminder($"Upcoming Tour{(hasMany ? "s" : "")}",
                $"You have {(hasMany ? "multiple tours" : "a tour")} starting in 10 minutes." + locationInfo,
                id,
                startDate.AddMinutes(-10),
                startDate);
            
            await ScheduleReminder($"Tour{(hasMany ? "s" : "")} Available",
                $"You have {(hasMany ? "multiple tours" : "a tour")} starting now." + locationInfo,
                id,
                startDate,
                startDate.AddMinutes(5));

            // Truncated: 55 minutes gives 5 repeats, windows 9:05–9:15 through 9:45–9:55, each
            // cancelled as the next begins.
            var repeatCount = (int)(remainingTime.TotalMinutes / 10);

            for (int i = 0; i < repeatCount; i++)
            {
                await ScheduleReminder($"Tour{(hasMany ? "s" : "")} Available",
                $"You have {(hasMany ? "multiple tours" : "a tour")} that already started." + locationInfo,
                id,
                startDate.AddMinutes(5 + (i * 10)),
                startDate.AddMinutes(15 + (i * 10)));
            }
        }

        private async Task ScheduleReminder(string title, string description, string returningData, DateTime? notifyTime = null, DateTime? notifyAutoCancelTime = null)
        {
            var notificationService = LocalNotificationCenter.Current;
            // Ids are pre-incremented, so each request gets a new one; the tour route id travels
            // as returning data.
            bool success = await notificationService.Show(new NotificationRequest()
            {
                NotificationId = LastNotificationId += 1,
                CategoryType = NotificationCategoryType.Reminder,
                Title = title,
                Description= description,
                ReturningData = returningData,
                Schedule = new NotificationRequestSchedule
                {
                    NotifyTime = notifyTime,
                    NotifyAutoCancelTime = notifyAutoCancelTime,
                }
            });
            
            if(!success)
            {
                // Thrown so the scheduling loop stops at the first refused reminder.
                throw new Exception("Failed to schedule notification. Notification permissions revoked?");
            }
        }

        /// <summary>
        /// Asks at most once per call, then reports the re-checked state, false if the user
        /// declined.
        /// </summary>
        private async Task<bool> HasNotificationPermissions()
        {
            if (!(await LocalNotificationCenter.Current.AreNotificationsEnabled()))
            {
                await LocalNotificationCenter.Current.RequestNotificationPermission();
            }
            
            return await LocalNotificationCenter.Current.AreNotificationsEnabled();
        }
        
        /// <summary>
        /// The tapped notification is always cleared; only action 100 also navigates.
        /// </summary>
        private void Current_NotificationActionTapped(NotificationActionEventArgs e)
        {

            // remove notification
            LocalNotificationCenter.Current.Clear(e.Request.NotificationId);

            // change actions, depending on the selected action
            switch (e.ActionId)
            {
                case 100:
                    // open tours page
                    _navigationManager.NavigateTo("/tours");
                    break;
            }
        }

        public void Dispose()
        {
            // Detaches the handler added in the constructor.
            LocalNotificationCenter.Current.NotificationActionTapped -= Current_NotificationActionTapped;
        }
    }
}
