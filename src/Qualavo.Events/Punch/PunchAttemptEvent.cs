/*
 * Punch attempt payload with a UTC time, job and provider identifiers, the punch type, and an
 * optional GPS fix with its accuracy.
 */
using System;

namespace Qualavo.Events.Punch;

public class PunchAttemptEvent : BaseEvent
{
    public DateTime PunchTimeUtc { get; set; }
    public Guid JobUuid { get; set; }
    public Guid ProviderUuid { get; set; }
    public PunchType PunchType { get; set; }
    public double? GpsAccuracyInMeters { get; set; }
    /// <summary>
    /// Null when no fix is sent; Coordinate holds plain doubles with no range checks.
    /// </summary>
    public Coordinate GpsLocation { get; set; }

    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
