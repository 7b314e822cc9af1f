/*
 * Checks three shared helpers in isolation with NSubstitute substitutes. The schedule status tests
 * map server statuses to post statuses and decide when a schedule status lags the last punch.
 * ClockInStatusHelper is called repeatedly against one substitute setup that is changed between
 * calls, to show that it stores the pin info it fetches and needs every condition before reporting
 * a clock-in. The last test checks that the log enricher lets an event through when storage
 * throws.
 */
using AutoMapper;
using NSubstitute;
using Qualavo.Mobile.Services;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Helpers;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using static Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace Qualavo.Mobile.Tests.Shared;

public class ScheduleStatusTests
{
    [Fact]
    public void Schedule_statuses_map_to_post_statuses_and_a_status_behind_the_last_punch_is_stale()
    {
        Assert.Equal(PostStatusEnum.OpenPost, ScheduleStatusType.OpenPost.ToPostStatus());
        Assert.Equal(PostStatusEnum.Upcoming, ScheduleStatusType.Upcoming.ToPostStatus());
        Assert.Equal(PostStatusEnum.ClockedIn, ScheduleStatusType.ClockedIn.ToPostStatus());
        Assert.Equal(PostStatusEnum.EarlyClockOut, ScheduleStatusType.EarlyClockOut.ToPostStatus());
        Assert.Equal(PostStatusEnum.MissedCheckIn, ScheduleStatusType.MissedStatusCheck.ToPostStatus());
        // Canceled has no post status, so the mapping returns null instead of a default.
        Assert.Null(ScheduleStatusType.Canceled.ToPostStatus());

        var now = DateTime.Now;
        // A PinInfo with nothing set is not stale.
        Assert.False(ScheduleStatusHelper.IsScheduleStatusStale(new PinInfo()));
        // awaiting the clock-in, but the last punch was a clock-in: the server has not caught up yet
        Assert.True(ScheduleStatusHelper.IsScheduleStatusStale(new PinInfo { ScheduleStatus = ScheduleStatusType.OpenPost, ClockLastTimeLocal = now, ClockLastType = ClockTypeEnum.In }));
        // OpenPost after a clock-out agrees with the punch, so it is not stale.
        Assert.False(ScheduleStatusHelper.IsScheduleStatusStale(new PinInfo { ScheduleStatus = ScheduleStatusType.OpenPost, ClockLastTimeLocal = now, ClockLastType = ClockTypeEnum.Out }));
        // Upcoming is stale once any last clock time is known, and not stale without one.
        Assert.True(ScheduleStatusHelper.IsScheduleStatusStale(new PinInfo { ScheduleStatus = ScheduleStatusType.Upcoming, ClockLastTimeLocal = now }));
        Assert.False(ScheduleStatusHelper.IsScheduleStatusStale(new PinInfo { ScheduleStatus = ScheduleStatusType.Upcoming }));
        // MissedStatusCheck while the next check-in is still 20 minutes ahead is stale.
        Assert.True(ScheduleStatusHelper.IsScheduleStatusStale(new PinInfo { ScheduleStatus = ScheduleStatusType.MissedStatusCheck, NextCheckInTimeUtc = DateTime.UtcNow.AddMinutes(20) }));
    }

    [Fact]
    public async Task A_guard_counts_as_clocked_in_only_with_fresh_pin_info_a_work_order_token_and_a_clock_in()
    {
        var storage = Substitute.For<IStorageService>();
        var guardInfo = Substitute.For<IGuardInfoService>();
        var connectivity = Substitute.For<IConnectivityService>();
        connectivity.IsConnected.Returns(true);
        var pinInfo = new PinInfo { IsClockedIn = true };
        // Returns the same PinInfo instance every time, so changing it below changes what the next
        // call sees.
        guardInfo.GetPinInfoAsync(true).Returns(pinInfo);
        var helper = new ClockInStatusHelper(storage, guardInfo, connectivity);

        // False although IsClockedIn is set, because the work order token is still the
        // substitute's default; the fetched pin info is stored anyway.
        Assert.False(await helper.CheckIfClockedIn());
        storage.Received().StorePinInfo(pinInfo);

        storage.GetWorkOrderToken().Returns(Guid.NewGuid());
        // With a token in place all the conditions hold.
        Assert.True(await helper.CheckIfClockedIn());

        // Mutating the shared instance makes the next fetch report no clock-in.
        pinInfo.IsClockedIn = false;
        Assert.False(await helper.CheckIfClockedIn());

        // A null pin info gives false rather than an exception.
        guardInfo.GetPinInfoAsync(true).Returns((PinInfo)null!);
        Assert.False(await helper.CheckIfClockedIn());
    }

    [Fact]
    public void A_log_event_is_written_when_the_storage_fails_while_the_app_enriches_it()
    {
        var storage = Substitute.For<IStorageService>();
        // Every read of the stored pin info throws, so the enricher fails on each event.
        storage.GetPinInfo().Returns(_ => throw new IOException("Storage unavailable"));
        var sink = Substitute.For<ILogEventSink>();
        var logger = new LoggerConfiguration()
            .Enrich.With(new LogEnricher(storage, Substitute.For<IAppInfoProvider>(), Substitute.For<IMapper>()))
            .WriteTo.Sink(sink)
            .CreateLogger();

        // a synchronous test, which xunit also fails with what an async void method throws later
        logger.Information("Clocked in");

        // Exactly one event still reaches the sink, so the enricher's failure does not drop the
        // log write.
        sink.Received(1).Emit(Arg.Any<LogEvent>());
    }
}
