/*
 * Extends PunchEvent with a full punch record: UTC time, optional GPS readings, method, type,
 * caller, customer and work order details.
 */
using System;
using Qualavo.Common.Enumerations;

namespace Qualavo.Events.Punch;

public class PunchCreateDetailedEvent : PunchEvent
{
    public DateTime PunchTimeUtc { get; set; }
    public double? Altitude { get; set; }
    public double? GpsAccuracy { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public PunchMethod Method { get; set; }
    public PunchType Type { get; set; }
    public string CallerId { get; set; }
    public string OtherInfo { get; set; }
    public string SourcedCustomerName { get; set; }
    public string WorkOrderStem { get; set; }
    /// <summary>
    /// Starts as an empty list, so consumers can iterate it without a null check unless a producer
    /// assigns null.
    /// </summary>
    public List<ExternalSystem> WorkOrderExternalIntegrations { get; set; } = new();
}
