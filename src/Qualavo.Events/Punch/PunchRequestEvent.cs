/*
 * Describes a requested punch against a schedule, with SessionIdentifier telling how the
 * requesting session is identified. The request carries a UTC time, an optional local time,
 * optional employee, GPS and schedule values, and flags that control note creation, contiguous
 * messaging and schedule recalculation. SessionIdentifier is a separate top-level class in this
 * namespace and is reached only through the SessionIdentifier property.
 */
using System;
using System.Collections.Generic;
using Qualavo.Common.Enumerations;

namespace Qualavo.Events.Punch;

public class PunchRequestEvent : PunchEvent
{
    /// <summary>
    /// No initializer, so this list is null until assigned.
    /// </summary>
    public List<int> MatchedScheduleIds { get; set; }
    public SessionIdentifier SessionIdentifier { get; set; }

    public DateTime DateUtc { get; set; }
    /// <summary>
    /// Nullable, so the local time can be omitted; DateUtc is a value type and reads as
    /// DateTime.MinValue if never set.
    /// </summary>
    public DateTime? DateLocal { get; set; }
    public int? EmployeeId { get; set; }
    public string WorkOrderPin { get; set; }
    public PunchType PunchType { get; set; }
    public double? Longitude { get; set; }
    public double? Latitude { get; set; }
    public double? Altitude { get; set; }
    public double? GpsAccuracy { get; set; }
    public int? EmployeeScheduleId { get; set; }

    public Guid? SourceUuid { get; set; }

    public RequestType RequestType { get; set; }
    public bool SkipNoteCreation { get; set; }
    public string NoteDescriptor { get; set; }
    public string EditedByUsername { get; set; }
    public bool ApplyContiguousMessage { get; set; }

    public bool RecalculateSchedule { get; set; }

    public PunchMethod Method { get; set; }

    public string SourcedCustomerName { get; set; }

    public string OtherInfo { get; set; }
        
    public bool BiometricScan { get; set; }
    public string BiometricSessionId { get; set; }
}

public class SessionIdentifier
{
    public string Identifier { get; set; }
    public PunchSessionIdentifierType Type { get; set; }
    /// <summary>
    /// Optional call id kept alongside the string identifier and its type.
    /// </summary>
    public long? CallId { get; set; }
}
