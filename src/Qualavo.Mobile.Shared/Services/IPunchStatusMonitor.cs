/*
 * Declares a reconnectable monitor that raises work-order change and punch-failure events.
 */
using System;
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services
{
    public interface IPunchStatusMonitor
    {
        event Action<bool> WorkOrderChanged;
        event Action<PunchFailure> PunchFailed;

        void Reconnect();
    }
}
