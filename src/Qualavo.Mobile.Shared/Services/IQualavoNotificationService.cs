/*
 * One asynchronous operation that schedules tour reminder notifications.
 */
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services
{
    public interface IQualavoNotificationService
    {
        Task ScheduleToursReminders();
    }
}
