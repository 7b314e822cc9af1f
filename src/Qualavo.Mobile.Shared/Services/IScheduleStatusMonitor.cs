/*
 * Declares settable schedule and clocking statuses, each paired with its own change event, plus a
 * forced-reload event and a reconnect call.
 */
using System;
using System.ComponentModel;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services
{
    public interface IScheduleStatusMonitor
    {
        /// <summary>
        /// Nullable, so readers must handle a missing status.
        /// </summary>
        GetPinInfoResponse.ScheduleClass.ScheduleStatusType? ScheduleStatus { get; set; }
        event EventHandler ScheduleStatusChanged;
        ClockingStatusEnum ClockingStatus { get; set; }
        event PropertyChangedEventHandler ClockingStatusChanged;
        event PropertyChangedEventHandler ForceReload;
        void Reconnect();
    }
}
