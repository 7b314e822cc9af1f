/*
 * Builds one AutoMapper configuration that converts between the app's local models (cached tours,
 * incident drafts, PIN and schedule info, page models) and the API contract types. It also turns
 * MAUI device, app, display, connectivity and location data into logging property objects. Many
 * maps are declared with ReverseMap so both directions share one definition. Members not named
 * explicitly are matched by AutoMapper's name convention.
 */
using AutoMapper;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Contract.SaveTour;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Incident;
using static Qualavo.Mobile.Api.Shared.Models.LogProperties;
using DeviceInfo = Qualavo.Mobile.Api.Shared.Models.LogProperties.DeviceInfo;
using Qualavo.Mobile.Pages;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Validators;
using Telerik.Blazor.Components;
using ClockTypeEnum = Qualavo.Mobile.Shared.Models.ClockingTypeEnum;
using CheckpointTaskFileRequest = Qualavo.GuardTours.Contract.SaveTour.SaveTourRequest.CheckpointTaskFileRequest;
using CheckpointTaskFile = Qualavo.GuardTours.Contract.GetAvailableToursBySchedule.GetAvailableToursByScheduleResponse.CheckpointTaskFile;

namespace Qualavo.Mobile;

/// <summary>
/// Holds no state, so each instance's Configure call produces an independent configuration.
/// </summary>
public class AutoMapperConfig
{
    /// <summary>
    /// Each call builds a fresh MapperConfiguration; callers obtain a mapper from the result, so
    /// building it once and reusing it avoids repeating the setup.
    /// </summary>
    public MapperConfiguration Configure()
    {
        // All maps are registered inside this one lambda, so a map used by another (Location to
        // LocationInfo, then LocationInfo to GeoInfo) works when both are in the same
        // configuration.
        var mapperConfiguration = new MapperConfiguration(cfg =>
        {
            // A null Value becomes an empty string, so a ValidatableObject<string> never maps to
            // null. The reverse map wraps a plain string by writing it into Value.
            cfg.CreateMap<ValidatableObject<string>, string>()
                .ConstructUsing(v => v.Value ?? string.Empty)
                .ReverseMap()
                .ForMember(v => v.Value, g => g.MapFrom(s => s));

            // Lets a tour be cached locally and rebuilt as the contract Tour in either direction,
            // matching members by name.
            cfg.CreateMap<CachedTour, Qualavo.GuardTours.Contract.Common.Tour>()
                .ReverseMap();

            // Bidirectional like the tour map, so routes stored with a cached tour round-trip
            // through the same conventions.
            cfg.CreateMap<CachedTourRoute, TourRoute>()
                .ReverseMap();

            // A same-type map lets AutoMapper copy one Tag's members into another Tag instance, or
            // into a new one.
            cfg.CreateMap<Tag, Tag>();

            // Converting in both directions lets an unfinished incident be kept as a draft and
            // later turned into the report type.
            cfg.CreateMap<IncidentDraft, IncidentReport>()
                .ReverseMap();
            
            // Splits the stored file name into the parts the Telerik file info expects. For
            // example, "photo.jpg" yields Extension ".jpg" and Name "photo".
            cfg.CreateMap<IncidentFileDto, Telerik.Blazor.Components.FileSelectFileInfo>()
                .ForMember(f => f.Extension, i => i.MapFrom(f => Path.GetExtension(f.Filename)))
                .ForMember(f => f.Name, i => i.MapFrom(f => Path.GetFileNameWithoutExtension(f.Filename)));

            // Login
            cfg.CreateMap<VerifyPinAuthenticationResponse.EmployeeScheduleItem, EmployeeSchedule>();
            // Takeover options from the PIN verification response are copied by member name with
            // no custom rules.
            cfg.CreateMap<VerifyPinAuthenticationResponse.TakeoverOptionItem, TakeoverSchedule>();
            // The response names its tolerance GpsToleranceMeters, so that member is mapped
            // explicitly into Tolerance; the rest match by name.
            cfg.CreateMap<VerifyPinAuthenticationResponse.DestinationClass, GpsInfo>()
                .ForMember(g => g.Tolerance, d => d.MapFrom(s => s.GpsToleranceMeters));

            // Dashboard
            cfg.CreateMap<ManagerVisit, SupervisorVisitPage>().ReverseMap();
            // The dashboard offers the opposite of the current state: a PinInfo with IsClockedIn
            // true sets ClockTypeOverride to ClockOut, otherwise ClockIn.
            cfg.CreateMap<PinInfo, DashboardPage>()
                .ForMember(pi => pi.ClockTypeOverride, r => r.MapFrom(g => g.IsClockedIn ? ClockTypeEnum.ClockOut : ClockTypeEnum.ClockIn))
                .ReverseMap();
            
            // CreateSupervisorVisitRequest

            cfg.CreateMap<ManagerVisit, CreateSupervisorVisitRequest>()
                .ForMember(v => v.Text, src => src.MapFrom(managerVisit => 
                    $"Manager's Name: {managerVisit.StoreManagerName} " +
                    $"Issues Discussed with Manager: {managerVisit.IssuesDiscussed} " +
                    $"Officer's Appearance: {managerVisit.OfficerAppearance} " +
                    $"Officer's Knowledge of Post Orders: {managerVisit.OfficerPoKnowledge} " +
                    $"Officer's Knowledge of Reporting an Incident: " + 
                    $"{managerVisit.OfficerReportingKnowledge} " + 
                    $"Supervisor Visit Summary: {managerVisit.Summary}"))
                .ReverseMap();
            

            // PinInfo
            cfg.CreateMap<GetPinInfoResponse, PinInfo>()
                .ForMember(pi => pi.Pin, r => r.MapFrom(g => g.Employee == null ? g.WorkOrderPin : g.Employee.Pin))
                .ForMember(pi => pi.AllClocks, r => r.MapFrom(g => g.AllClocks))
                .ForMember(pi => pi.SessionUuid, r => r.MapFrom(g => g.SessionUuid))
                .ForMember(pi => pi.ScheduleId, r => r.MapFrom(g => g.Schedule.Id))
                .ForMember(pi => pi.ScheduleUuid, r => r.MapFrom(g => g.Schedule.ScheduleUuid))
                .ForMember(pi => pi.IsEmployee, r => r.MapFrom(g => g.Fulfillment == "EmployeeBased"))
                .ForMember(pi => pi.ShowClockInOut, r => r.MapFrom(g => g.Employee != null || g.Fulfillment != "EmployeeBased"))
                .ForMember(pi => pi.LocationId, r => r.MapFrom(g => g.ClientLocation == null ? 0 : g.ClientLocation.Id))
                .ForMember(pi => pi.LocationName, r => r.MapFrom(g => g.ClientPosition != null ? g.ClientPosition.Name : null))
                .ForMember(pi => pi.LocationAddress, r => r.MapFrom(g => g.ClientLocation != null ? g.ClientLocation.Name : null))
                .ForMember(pi => pi.AddressLine1, r => r.MapFrom(g => g.ClientLocation != null ? g.ClientLocation.Address : null))
                .ForMember(pi => pi.AddressLine2, r => r.MapFrom(g => g.ClientLocation != null
                    ? $"{g.ClientLocation.City}, {g.ClientLocation.State} {g.ClientLocation.PostalCode}".TrimEnd(' ').TrimEnd(',')
                    : null))
                .ForMember(pi => pi.IsClockedIn, r => r.MapFrom(g => g.ClockLast != null && g.ClockLast.Type == GetPinInfoResponse.ClockTypeEnum.In))
                .ForMember(pi => pi.LastPunchDateTimeLocal, r => r.MapFrom(g => g.ClockLast != null ? g.ClockLast.TimeLocal : null))
                .ForMember(pi => pi.LastPunchDateTimeUtc, r => r.MapFrom(g => g.ClockLast != null ? g.ClockLast.TimeUtc : null))
                .ForMember(pi => pi.EndDateLocal, r => r.MapFrom(g => g.Schedule != null ? (DateTime?)g.Schedule.EndDateLocal : null))
                .ForMember(pi => pi.StartDateLocal, r => r.MapFrom(g => g.Schedule != null ? (DateTime?)g.Schedule.StartDateLocal : null))
                .ForMember(pi => pi.EndDateUtc, r => r.MapFrom(g => g.Schedule != null ? (DateTime?)g.Schedule.EndDateUtc: null))
                .ForMember(pi => pi.StartDateUtc, r => r.MapFrom(g => g.Schedule != null ? (DateTime?)g.Schedule.StartDateUtc : null))
                .ForMember(pi => pi.ScheduleStatus, r => r.MapFrom(g => g.Schedule.ScheduleStatus))
                .ForMember(pi => pi.ClockLastTimeLocal, r => r.MapFrom(g => g.ClockLast.TimeLocal))
                .ForMember(pi => pi.ClockLastType, r => r.MapFrom(g => g.AllClocks.Count > 0 ? g.ClockLast.Type : (GetPinInfoResponse.ClockTypeEnum?)null))
                .ForMember(pi => pi.ClockLastIsStatusCheck, r => r.MapFrom(g => g.ClockLast.IsStatusCheck))
                .ForMember(pi => pi.IsStatusCheck, r => r.MapFrom(g => g.ClockLast.IsStatusCheck))
                .ForMember(pi => pi.ClientId, r => r.MapFrom(g => g.Client == null ? 0 : g.Client.Id))
                .ForMember(pi => pi.CheckInInterval, r => r.MapFrom(g => g.CheckInInterval.HasValue && g.CheckInInterval.Value > 0 ? g.CheckInInterval : null))
                .ForMember(pi => pi.IsScheduleAmbiguous, r => r.MapFrom(g => g.Schedule != null ? g.Schedule.IsScheduleAmbiguous : false))
                .ForMember(pi => pi.AttendanceVerificationRequired, r => r.MapFrom(g => g.AttendanceVerificationRequired))
                .ForMember(pi => pi.NextCheckInTimeUtc, r => r.MapFrom<DateTime?>((response, _) =>
                {
                    // Computes when the next check-in is due from the last clock record and the
                    // configured interval; the map above passes zero or negative intervals through
                    // as null.
                    var c = response.ClockLast;
                    // Every part is checked so the result is null rather than an exception when
                    // there is no last clock, it is not a clock-in, it has no UTC time, or the
                    // interval is missing or not positive.
                    if (c != null && c.Type == GetPinInfoResponse.ClockTypeEnum.In && c.TimeUtc != null && response.CheckInInterval != null && response.CheckInInterval.Value > 0)
                    {
                        // The interval is multiplied by 60 before being added as minutes, so it is
                        // treated as hours. Example: clock-in at 08:00 UTC with interval 2 gives
                        // 120 minutes, so 10:00 UTC.
                        return c.TimeUtc.Value.AddMinutes((double)(60 * response.CheckInInterval.Value));
                    }

                    // A null result means no check-in is scheduled, for example after a clock-out.
                    return null;
                }));

            // Copies the MAUI location fix into the app's LocationInfo, with Accuracy renamed to
            // GpsAccuracy.
            cfg.CreateMap<Microsoft.Maui.Devices.Sensors.Location, LocationInfo>()
                .ForMember(loc => loc.Latitude, r => r.MapFrom(g => g.Latitude))
                .ForMember(loc => loc.Longitude, r => r.MapFrom(g => g.Longitude))
                .ForMember(loc => loc.Altitude, r => r.MapFrom(g => g.Altitude))
                .ForMember(loc => loc.GpsAccuracy, r => r.MapFrom(g => g.Accuracy));

            // Logging
            cfg.CreateMap<Microsoft.Maui.Devices.IDeviceInfo, DeviceInfo>()
                .ForMember(lp => lp.Name, r => r.MapFrom(g => g.Name))
                .ForMember(lp => lp.Type, r => r.MapFrom(g => g.DeviceType.ToString()))
                .ForMember(lp => lp.Manufacturer, r => r.MapFrom(g => g.Manufacturer))
                .ForMember(lp => lp.Model, r => r.MapFrom(g => g.Model));

            // Captures the app's name, requested layout direction and theme for log properties.
            cfg.CreateMap<Microsoft.Maui.ApplicationModel.IAppInfo, Qualavo.Mobile.Api.Shared.Models.LogProperties.AppInfo>()
                .ForMember(lp => lp.Name, r => r.MapFrom(g => g.Name))
                .ForMember(lp => lp.RequestedLayoutDirection, r => r.MapFrom(g => g.RequestedLayoutDirection))
                .ForMember(lp => lp.RequestedTheme, r => r.MapFrom(g => g.RequestedTheme));

            // Reads all values from MainDisplayInfo, so the log records the main display's size,
            // density, refresh rate and orientation.
            cfg.CreateMap<Microsoft.Maui.Devices.IDeviceDisplay, DeviceInfo.DisplayInfo>()
                .ForMember(lp => lp.Height, r => r.MapFrom(g => g.MainDisplayInfo.Height))
                .ForMember(lp => lp.Width, r => r.MapFrom(g => g.MainDisplayInfo.Width))
                .ForMember(lp => lp.Density, r => r.MapFrom(g => g.MainDisplayInfo.Density))
                .ForMember(lp => lp.RefreshRate, r => r.MapFrom(g => g.MainDisplayInfo.RefreshRate))
                .ForMember(lp => lp.Orientation, r => r.MapFrom(g => g.MainDisplayInfo.Orientation));

            // Connection profiles are enum values, converted to their names as a list of strings
            // so they log as readable text. NetworkAccess is copied directly.
            cfg.CreateMap<Microsoft.Maui.Networking.IConnectivity, ConnectionInfo>()
                .ForMember(lp => lp.ConnectionProfiles, r => r.MapFrom(g => g.ConnectionProfiles.Select(x => x.ToString()).ToList()))
                .ForMember(lp => lp.NetworkAccess, r => r.MapFrom(g => g.NetworkAccess));

            // Second step of the location chain: LocationInfo built from a MAUI Location can be
            // converted here into the logging GeoInfo with the same four values.
            cfg.CreateMap<LocationInfo, GeoInfo>()
                .ForMember(lp => lp.Latitude, r => r.MapFrom(g => g.Latitude))
                .ForMember(lp => lp.Longitude, r => r.MapFrom(g => g.Longitude))
                .ForMember(lp => lp.Altitude, r => r.MapFrom(g => g.Altitude))
                .ForMember(lp => lp.GpsAccuracy, r => r.MapFrom(g => g.GpsAccuracy));

            // Name falls back to LocationName when EmployeeName is null. Pin and Id choose the
            // employee PIN or the work order PIN by IsEmployee. Example: ClientId 5, CustomerId 7
            // and an employee with Pin 1234 give Id "5-7-Emp-1234". A non-employee gives "Sub" and
            // the work order PIN instead.
            cfg.CreateMap<PinInfo, UserInfo>()
                .ForMember(lp => lp.CustomerId, r => r.MapFrom(g => g.CustomerId))
                .ForMember(lp => lp.EmployeePin, r => r.MapFrom(g => g.Pin))
                .ForMember(lp => lp.WorkOrderPin, r => r.MapFrom(g => g.WorkOrderPin))
                .ForMember(lp => lp.ScheduleId, r => r.MapFrom(g => g.ScheduleId))
                .ForMember(lp => lp.WorkOrderId, r => r.MapFrom(g => g.WorkOrderId))
                .ForMember(lp => lp.SessionUuid, r => r.MapFrom(g => g.SessionUuid))
                .ForMember(lp => lp.Name, r => r.MapFrom(g => g.EmployeeName ?? g.LocationName))
                .ForMember(lp => lp.Pin, r => r.MapFrom(g => g.IsEmployee ? g.Pin : g.WorkOrderPin))
                .ForMember(lp => lp.Id, 
                    r => r.MapFrom(g => $"{g.ClientId}-{g.CustomerId}-{(g.IsEmployee ? "Emp" : "Sub")}-{(g.IsEmployee ? g.Pin : g.WorkOrderPin)}"));
            
            // Tour Checkpoint File Converters
            cfg.CreateMap<CheckpointTaskFileRequest, CheckpointTaskFile>()
                .ForMember(lp => lp.Filename, r => r.MapFrom(g => g.Filename))
                .ForMember(lp => lp.S3Bucket, r => r.MapFrom(g => g.S3Bucket))
                .ForMember(lp => lp.S3Key, r => r.MapFrom(g => g.S3Key))
                .ReverseMap();
        });

        // The configuration is returned unvalidated; building a mapper from it is left to the
        // caller.
        return mapperConfiguration;
    }
}
