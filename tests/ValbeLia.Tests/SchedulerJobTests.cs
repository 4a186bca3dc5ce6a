using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Tests;

// The event jobs through the scheduler's own services on a real (in-memory SQLite) database:
// an event whose end lies before its start is refused, and the scheduler's pass ends an event
// once its window has elapsed.
public class SchedulerJobTests
{
    private static async Task<AppDbContext> NewDatabaseAsync()
    {
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=:memory:").Options;
        var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
        await context.Database.OpenConnectionAsync();
        await context.Database.EnsureCreatedAsync();
        context.SchedulerParticipant.Add(new SchedulerParticipantModel { Name = "Here", Abbreviation = "HR", IsLocal = true });
        await context.SaveChangesAsync();
        return context;
    }

    [Fact]
    public async Task EventEndingBeforeItStartsIsRefused()
    {
        await using var context = await NewDatabaseAsync();
        var events = new SchedulerEventService(context, NullLogger<SchedulerEventService>.Instance);
        long start = DateTimeOffset.UtcNow.AddMinutes(10).ToUnixTimeMilliseconds();

        var result = await events.CreateEvent(new SchedulerCreateEventDto
        {
            Name = "Briefing",
            StartUtcMs = start,
            EndUtcMs = start - 60_000,
            PartyLines = [],
            SiteIds = [],
        });

        Assert.False(result.Success);
        Assert.Equal("the event must end after it starts", result.Message);
        Assert.Empty(context.SchedulerEvent);
    }

    [Fact]
    public async Task PassEndsAnEventWhoseWindowHasElapsed()
    {
        await using var context = await NewDatabaseAsync();
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var schedulerEvent = new SchedulerEventModel
        {
            EventGuid = Guid.NewGuid().ToString("N"),
            Name = "Briefing",
            Status = SchedulerEventStatus.Active,
            StartUtcMs = now - 120_000,
            EndUtcMs = now - 1_000,
            IsRecurring = false,
            OriginSchedulerParticipantModelId = context.SchedulerParticipant.Single().Id!.Value,
            IsRemoteOrigin = false,
            CreatedAtUtcMs = now - 600_000,
        };
        context.SchedulerEvent.Add(schedulerEvent);
        await context.SaveChangesAsync();

        // An elapsed event is ended before any peer or core would be contacted, so the pass runs
        // without a federation client, core manager or cluster resolver.
        var orchestrator = new SchedulerEventOrchestrator(context, null!, null!, null!,
            NullLogger<SchedulerEventOrchestrator>.Instance);
        await orchestrator.RunOnce();

        Assert.Equal(SchedulerEventStatus.Completed, context.SchedulerEvent.AsNoTracking().Single().Status);
        Assert.Contains(context.SchedulerEventChange, c => c.ChangeType == SchedulerEventChangeType.Completed);
    }
}
