// Stand-in for the Qualavo back end's data: the tenant, its people, posts, schedules, tours and what the app saved,
// kept in memory and seeded from seed.json (times in the seed are minutes relative to the server's start).
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Api.Contract.TrainingVideo;

namespace QualavoServer;

public class VersionSeed
{
    public List<string> Supported { get; set; } = [];
    public Dictionary<string, DateOnly> Deprecated { get; set; } = [];
}

public class Site
{
    public int Id { get; set; }
    public int ClientId { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string PostalCode { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public int GpsToleranceMeters { get; set; }
}

public class Position
{
    public int Id { get; set; }
    public int SiteId { get; set; }
    public string Name { get; set; }
    public string Pin { get; set; }
    public int WorkOrderId { get; set; }
    public Guid WorkOrderToken { get; set; }
    public Guid WorkOrderLineageId { get; set; }
    public string WorkOrderNumber { get; set; }
    public decimal? CheckInInterval { get; set; }
    public bool AttendanceVerificationRequired { get; set; }
    public bool Is24HourBackToBack { get; set; }
    public bool IncidentOnly { get; set; }
    public string SiteInstructions { get; set; }
    public List<GetPostOrdersResponse.ClientPostOrderListItem> PostOrders { get; set; } = [];
}

public class Employee
{
    public int Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Pin { get; set; }
    public Guid Uuid { get; set; }
    public string Name => $"{FirstName} {LastName}";
}

public class Schedule
{
    public int Id { get; set; }
    public int EmployeeScheduleId { get; set; }
    public Guid Uuid { get; set; }
    public int PositionId { get; set; }
    public int? EmployeeId { get; set; }
    public int StartOffsetMinutes { get; set; }
    public int DurationMinutes { get; set; }
    public GetPinInfoResponse.ScheduleClass.ScheduleStatusType Status { get; set; } = GetPinInfoResponse.ScheduleClass.ScheduleStatusType.Upcoming;
    public DateTime StartUtc { get; set; }
    public DateTime EndUtc => StartUtc.AddMinutes(DurationMinutes);
    public List<GetPinInfoResponse.ClockClass> Clocks { get; set; } = [];
}

public class ExpectedTourSeed
{
    public Qualavo.GuardTours.Contract.Common.Enums.TourDayOfWeek Days { get; set; }
    public int StartOffsetMinutes { get; set; }
    public int DurationMinutes { get; set; }
}

public class TourRouteSeed
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int PositionId { get; set; }
    public string StartingPoint { get; set; }
    public Qualavo.GuardTours.Contract.Model.CheckpointOrder Order { get; set; }
    public int GeoFenceRadius { get; set; }
    public List<ExpectedTourSeed> ExpectedTours { get; set; } = [];
    public List<Checkpoint> Checkpoints { get; set; } = [];
}

public class Seed
{
    public string Tenant { get; set; }
    public string CompanyName { get; set; }
    public string CustomerKey { get; set; }
    public string Domain { get; set; }
    public string Flavor { get; set; }
    public int CustomerId { get; set; }
    public int ExpirationMinutes { get; set; }
    public string InboundPhoneNumber { get; set; }
    public List<string> ProvisioningCodes { get; set; } = [];
    public VersionSeed MobileApiVersions { get; set; } = new();
    public VersionSeed GuardToursApiVersions { get; set; } = new();
    public Dictionary<string, DateOnly> AppDeprecatedVersions { get; set; } = [];
    public List<GetPinInfoResponse.ClientClass> Clients { get; set; } = [];
    public List<Site> Sites { get; set; } = [];
    public List<Position> Positions { get; set; } = [];
    public List<Employee> Employees { get; set; } = [];
    public List<Schedule> Schedules { get; set; } = [];
    public Dictionary<BroadcastTarget, GetBroadcastMessagesForMobileResponse> Broadcasts { get; set; } = [];
    public List<IncidentCategoryItem> IncidentCategories { get; set; } = [];
    public List<TemplateItem> IncidentTemplate { get; set; } = [];
    public List<TourRouteSeed> TourRoutes { get; set; } = [];
}

/// <summary>A logged-in device: what its bearer token stands for.</summary>
public class Session
{
    public string Token { get; set; }
    public Guid SessionUuid { get; set; }
    public int ScheduleId { get; set; }
    public int? EmployeeId { get; set; }
    public DateTime ExpiresAtUtc { get; set; }
}

public class StoredUpload
{
    public string Bucket { get; set; }
    public string Key { get; set; }
    public DateTime ExpiresAtUtc { get; set; }
    public Guid? TourId { get; set; }
    public Guid? CheckpointId { get; set; }
    public Guid? TaskId { get; set; }
    public string Filename { get; set; }
    public byte[] Content { get; set; }
}

public class TrainingVideoSession
{
    public CreateTrainingVideoSessionRequest Request { get; set; }
    public int PercentageComplete { get; set; }
}

/// <summary>The server's whole state; changes to seeded objects are made under a lock on this object.</summary>
public class ServerState
{
    public Seed Seed { get; }
    public DateTime StartedUtc { get; } = DateTime.UtcNow;
    public ConcurrentDictionary<string, Session> Sessions { get; } = new();
    public ConcurrentDictionary<string, StoredUpload> Uploads { get; } = new();
    public ConcurrentDictionary<Guid, Tour> Tours { get; } = new();
    public ConcurrentQueue<CreateIncidentRequest> Incidents { get; } = new();
    public ConcurrentQueue<CreateSupervisorVisitRequest> SupervisorVisits { get; } = new();
    public ConcurrentDictionary<Guid, TrainingVideoSession> TrainingVideos { get; } = new();

    public ServerState(Seed seed)
    {
        Seed = seed;
        foreach (var schedule in seed.Schedules)
        {
            schedule.StartUtc = TrimToMinute(StartedUtc).AddMinutes(schedule.StartOffsetMinutes);
        }
    }

    public static ServerState Load(string seedPath) => new(JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath)));

    private static DateTime TrimToMinute(DateTime utc) => new(utc.Ticks - utc.Ticks % TimeSpan.TicksPerMinute, DateTimeKind.Utc);

    public Position Position(int id) => Seed.Positions.Single(p => p.Id == id);
    public Site SiteOf(Schedule schedule) => Seed.Sites.Single(s => s.Id == Position(schedule.PositionId).SiteId);
    public Employee? Employee(int? id) => Seed.Employees.FirstOrDefault(e => e.Id == id);
    public Schedule? Schedule(int id) => Seed.Schedules.FirstOrDefault(s => s.Id == id);

    public static bool IsOpen(Schedule schedule) =>
        schedule.Status is not (GetPinInfoResponse.ScheduleClass.ScheduleStatusType.Canceled or GetPinInfoResponse.ScheduleClass.ScheduleStatusType.ClockedOut);

    /// <summary>Schedules one may log in to or punch on now: not canceled or finished, starting within two hours.</summary>
    public bool IsCurrent(Schedule schedule, DateTime nowUtc) => IsOpen(schedule) && schedule.StartUtc.AddHours(-2) <= nowUtc && nowUtc <= schedule.EndUtc;

    /// <summary>The status as of now: a shift not clocked in after its start is tardy, one still clocked in after its end missed the clock out.</summary>
    public GetPinInfoResponse.ScheduleClass.ScheduleStatusType CurrentStatus(Schedule schedule, DateTime nowUtc) => schedule.Status switch
    {
        GetPinInfoResponse.ScheduleClass.ScheduleStatusType.Upcoming when nowUtc > schedule.StartUtc => GetPinInfoResponse.ScheduleClass.ScheduleStatusType.Tardy,
        GetPinInfoResponse.ScheduleClass.ScheduleStatusType.ClockedIn when nowUtc > schedule.EndUtc => GetPinInfoResponse.ScheduleClass.ScheduleStatusType.MissedClockOut,
        var status => status,
    };

    /// <summary>Great-circle distance in meters.</summary>
    public static double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        const double R = 6371000;
        double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return R * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    /// <summary>The tour route of the seed as the guard tours API hands it out; expected tours are today's windows.</summary>
    public TourRoute Route(TourRouteSeed seed)
    {
        var position = Position(seed.PositionId);
        var site = Seed.Sites.Single(s => s.Id == position.SiteId);
        var startLocal = TrimToMinute(StartedUtc).ToLocalTime();
        return new TourRoute
        {
            Id = seed.Id,
            Name = seed.Name,
            WorkOrderLineageId = position.WorkOrderLineageId,
            WorkOrderNumber = position.WorkOrderNumber,
            WorkOrderRevision = 1,
            Order = seed.Order,
            GeoFence = new() { Location = new() { Latitude = site.Latitude, Longitude = site.Longitude }, Radius = seed.GeoFenceRadius },
            Checkpoints = seed.Checkpoints,
            ExpectedTours = seed.ExpectedTours.Select(e => new ExpectedTours
            {
                Days = e.Days,
                StartTimeLocal = TimeOnly.FromDateTime(startLocal.AddMinutes(e.StartOffsetMinutes)),
                EndTimeLocal = TimeOnly.FromDateTime(startLocal.AddMinutes(e.StartOffsetMinutes + e.DurationMinutes)),
            }).ToList(),
        };
    }
}
