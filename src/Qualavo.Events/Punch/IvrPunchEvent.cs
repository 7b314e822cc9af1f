/*
 * Payload for a punch made by call: base event fields plus call and caller identifiers, the UTC
 * punch time, punch type, and optional employee and schedule ids.
 */
using System;

namespace Qualavo.Events.Punch;

public class IvrPunchEvent : BaseEvent
{
    /// <summary>
    /// No initializer, so this list stays null until a producer sets it.
    /// </summary>
    public List<int> MatchedScheduleIds { get; set; }
    public long CallId { get; set; }
    public string CallerId { get; set; }
    public DateTime DateUtc { get; set; }
    public int? EmployeeId { get; set; }
    public string WorkOrderPin { get; set; }
    public PunchType PunchType { get; set; }
    public int? EmployeeScheduleId { get; set; }
    public string ChatId { get; set; }
}
