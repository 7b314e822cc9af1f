using System;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IConnectivityService
    {
        /// <summary>
        /// TourUpdating below is a settable delegate property, not an event, so assigning it
        /// replaces the previous handler instead of adding one.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Event related to when a perfored tour is being synchronized as a result of regaining network connectivity.
        /// </summary>
        Action<bool> TourUpdating { get; set; }
        
        /// <summary>
        /// Event triggered when the network connectivity changes.
        /// </summary>
        event Action ConnectivityChanged; 
        
        /// <summary>
        /// Event triggered when the device has regained network connectivity.
        /// </summary>
        event Action ConnectivityRecovered;
    }
}
