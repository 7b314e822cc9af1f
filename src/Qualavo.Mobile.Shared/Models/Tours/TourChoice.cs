using System;
using System.Collections.Generic;

namespace Qualavo.Mobile.Shared.Models.Tours
{
    /// <summary>
    /// Used to display tours to be selected as an alternative to scanning the qr code
    /// </summary>
    public class TourChoice
    {
        public Guid TourRouteId { get; set; }

        public string Name { get; set; } = string.Empty;

        public List<CheckpointChoice> Checkpoints { get; set; } = new List<CheckpointChoice>();

        /// <summary>
        /// Lists that display items through ToString show the tour name, which is empty by default.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
