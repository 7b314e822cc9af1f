/*
 * Checks JSON behaviour of the guard tours contract and the event library: how local times are
 * written, how a field holding one object or an array is read, how tour days map to and wrap
 * around DayOfWeek, and how an event's bus name is derived from its namespace.
 */
using Newtonsoft.Json;
using Qualavo.Events.Extensions;
using Qualavo.GuardTours.Contract.Extensions;
using Qualavo.GuardTours.Contract.Model;
using Qualavo.GuardTours.Contract.SaveTour;
using CommonTourRoute = Qualavo.GuardTours.Contract.Common.TourRoute;

namespace Qualavo.Mobile.Tests.Libraries;

public class ContractAndEventTests
{
    [Fact]
    public void NoTimeZoneDateTimeConverter_writes_and_reads_local_times_without_an_offset()
    {
        var request = new SaveTourRequest { StartTimeLocal = new DateTime(2026, 3, 4, 5, 6, 7, 890, DateTimeKind.Local) };

        var json = JsonConvert.SerializeObject(request);

        // The 890 ms are written as ".89" with the trailing zero dropped, and no offset is added
        // even though the DateTime's kind is Local.
        Assert.Contains("\"StartTimeLocal\":\"2026-03-04 05:06:07.89\"", json);
        var read = JsonConvert.DeserializeObject<SaveTourRequest>(json)!;
        // DateTime equality compares ticks only, so this round trip holds whatever kind the value
        // is read back with.
        Assert.Equal(request.StartTimeLocal, read.StartTimeLocal);
        Assert.Null(read.EndTimeLocal);
    }

    [Fact]
    public void SingleOrArrayConverter_reads_one_expected_tour_or_a_list_of_them()
    {
        // A single object is wrapped into a one-element list; 22:00 to 06:00 counts as overnight
        // because the end falls before the start.
        var single = JsonConvert.DeserializeObject<CommonTourRoute>("""{"ExpectedTours":{"Days":2,"StartTimeLocal":"22:00","EndTimeLocal":"06:00"}}""")!;
        var list = JsonConvert.DeserializeObject<CommonTourRoute>("""{"ExpectedTours":[{"Days":1},{"Days":4}]}""")!;
        // An explicit null stays null rather than becoming an empty list.
        var none = JsonConvert.DeserializeObject<CommonTourRoute>("""{"ExpectedTours":null}""")!;

        var overnight = Assert.Single(single.ExpectedTours);
        Assert.True(overnight.IsOverNight);
        Assert.Equal(new TimeOnly(6, 0), overnight.EndTimeLocal);
        Assert.Equal(new[] { 1, 4 }, list.ExpectedTours.Select(e => (int)e.Days));
        Assert.Null(none.ExpectedTours);
        // A string is neither an object nor an array, so reading it throws instead of yielding an
        // empty list.
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<CommonTourRoute>("""{"ExpectedTours":"x"}"""));
    }

    [Fact]
    public void Tour_days_convert_to_and_from_DayOfWeek_and_wrap_around_the_week()
    {
        // Every one of the seven days must survive the trip to TourDayOfWeek and back.
        foreach (var day in Enum.GetValues<DayOfWeek>())
            Assert.Equal(day, day.MapDayOfWeekToTourDayOfWeek().MapTourDayOfWeekToDayOfWeek());

        Assert.Equal(TourDayOfWeek.Sunday, TourDayOfWeek.Saturday.NextDay());
        Assert.Equal(TourDayOfWeek.Saturday, TourDayOfWeek.Sunday.PreviousDay());
        Assert.Equal(TourDayOfWeek.Wednesday, TourDayOfWeek.Tuesday.NextDay());
        // TourDayOfWeek values combine as flags, and None has no DayOfWeek, so it maps to null.
        Assert.True((TourDayOfWeek.Monday | TourDayOfWeek.Friday).Includes(TourDayOfWeek.Friday));
        Assert.Null(TourDayOfWeek.None.MapTourDayOfWeekToDayOfWeek());
    }

    [Fact]
    public void The_event_bus_name_is_qualavo_and_the_dashed_last_namespace_part()
    {
        // The name is "qualavo-" plus the event's last namespace segment in dashed lower case:
        // Punch gives punch and WorkOrder gives work-order.
        Assert.Equal("qualavo-punch", new Qualavo.Events.Punch.MobileSessionPunchEvent().GetEventBusName());
        Assert.Equal("qualavo-work-order", new Qualavo.Events.WorkOrder.WorkOrderChangeDetailedEvent().GetEventBusName());
    }
}
