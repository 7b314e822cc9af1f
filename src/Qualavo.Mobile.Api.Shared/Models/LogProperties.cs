/*
 * Holds the context attached to a log entry as a tree of plain property bags: a version string
 * plus user, app, location, connection, OS and device sections, with display details nested under
 * device. The classes have no behavior or validation. Every section and most leaf values may be
 * null, so readers must check each level before use.
 */
using System;
using System.Collections.Generic;

namespace Qualavo.Mobile.Api.Shared.Models;

public class LogProperties
{
#region Public Properties
    public string Version {get; set; }
    public UserInfo Usr { get; set; }
    public AppInfo App { get; set; }
    public GeoInfo Geo { get; set; }
    public ConnectionInfo Connection { get; set; }
    public OsInfo Os { get; set; }
    public DeviceInfo Device { get; set; }
#endregion Public Properties
    public class UserInfo
    {
        public string Id { get; set; }
        public string Pin { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable ints and the Guid let unknown identifiers stay null instead of defaulting to
        /// zero.
        /// </summary>
        public int? CustomerId { get; set; }
        public string EmployeePin { get; set; }
        public string WorkOrderPin { get; set; }
        public int? ScheduleId { get; set; }
        public int? WorkOrderId { get; set; }
        public Guid? SessionUuid { get; set; }
        public string DeviceId { get; set; }
    }
    public class AppInfo
    {
        /// <summary>
        /// These enums are used as nullable properties, so null means not reported, which is
        /// distinct from Unknown or Unspecified.
        /// </summary>
        public enum LayoutDirection { Unknown, LeftToRight, RightToLeft }
        public enum AppTheme { Unspecified, Light, Dark }
        public string Name { get; set; }
        public LayoutDirection? RequestedLayoutDirection { get; set; }
        public AppTheme? RequestedTheme { get; set; }
    }
    public class GeoInfo
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Altitude {get; set; }
        public double? GpsAccuracy {get; set; }
    }
    public class ConnectionInfo
    {
        /// <summary>
        /// Both start as null; null! only silences the nullable-reference warning, so callers still
        /// need null checks.
        /// </summary>
        public List<string>? ConnectionProfiles {get; set; }= null!;
        public string? NetworkAccess { get; set; }= null!;
    }
    
    public class OsInfo
    {
        public string Version { get; set; }
    }
    public class DeviceInfo
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public DisplayInfo Display { get; set; }
        public class DisplayInfo
        {
            public enum DisplayOrientation { Unknown, Portrait, Landscape }
            public double? Width { get; set; }
            public double? Height { get; set; }
            public double? Density { get; set; }
            public float? RefreshRate { get; set; }
            public DisplayOrientation? Orientation { get; set; }
        }
    }
} // LogProperties
