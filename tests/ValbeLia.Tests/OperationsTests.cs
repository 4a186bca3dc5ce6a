extern alias CoreStandIn;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Services;
using ValbeLia.Services.Autoscale;
using ValbeLia.Startup;
using ValbeLia.WebServer.Services;
using Core = CoreStandIn::ValbeLia.Protos;

namespace ValbeLia.Tests;

/// <summary>System events of a core, rules of autoscaling and of the deployment bootstrap.</summary>
public class OperationsTests
{
    // The core's events of this boot are stored once, also across a reconnect, and a condition it
    // raises is active until it clears it.
    [Fact]
    public async Task A_cores_events_are_stored_once_and_its_condition_is_active_until_cleared()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        var log = core.Services.GetRequiredService<CoreStandIn::CoreStandIn.SystemEventLog>();
        // A file, so the monitor and the checks below each open their own connection.
        var database = Path.Join(Directory.CreateTempSubdirectory().FullName, "events.db");
        var services = new ServiceCollection().AddLogging()
            .AddDbContext<AppDbContext>(o => o.UseSqlite($"Data Source={database};Foreign Keys=False")).BuildServiceProvider();
        int Stored() { using var scope = services.CreateScope(); return scope.ServiceProvider.GetRequiredService<AppDbContext>().SystemEvent.Count(); }
        using (var scope = services.CreateScope()) scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
        var monitor = new SystemEventMonitor(services.GetRequiredService<IServiceScopeFactory>(), NullLogger<SystemEventMonitor>.Instance, new WebsocketsService(), []);
        using var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{port}", new WebsocketsService());

        using (var first = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
        {
            var run = monitor.RunAsync(client, 1, first.Token);
            // The core's log already holds one event before any is recorded here. One stored row
            // therefore shows that the monitor has caught up.
            await Until(() => Stored() == 1);
            log.Record(Core.SystemEventKind.Raised, Core.SystemEventSeverity.Alarm, Core.SystemEventCategory.Ptp, "ptp/lock", "PTP lock lost", "");
            await Until(() => monitor.GetActiveConditions(1).Count == 1);
            log.Record(Core.SystemEventKind.Cleared, Core.SystemEventSeverity.Alarm, Core.SystemEventCategory.Ptp, "ptp/lock", "PTP lock lost", "");
            // The raise and the clear each add one row to the one that was already stored, which
            // makes 3.
            await Until(() => monitor.GetActiveConditions(1).Count == 0 && Stored() == 3);
            first.Cancel();
            await run;
        }

        // The second run reconnects in the same boot, so the core offers the same three events
        // again. The count staying at 3 shows that none was stored twice.
        using var second = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        await monitor.RunAsync(client, 1, second.Token);
        Assert.Equal(3, Stored());
    }

    /// <summary>
    /// Polls up to 200 times, 100 ms apart, so about 20 seconds. The last check is asserted, so a
    /// wait that runs out fails the test.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public void Autoscale_asks_for_a_core_only_when_every_core_is_busy_for_the_whole_window()
    {
        var now = DateTimeOffset.Parse("2026-01-01T00:00:10Z");
        var thresholds = new AutoscaleThresholds(80, 80, TimeSpan.FromSeconds(5));
        // One sample a second over the last six seconds; the skipped seconds leave a gap.
        IReadOnlyList<LoadPoint> Load(double cpu, params int[] skip) => Enumerable.Range(0, 7).Where(i => !skip.Contains(i))
            .Select(i => new LoadPoint(now.AddSeconds(i - 6), cpu, 10, 0)).ToList();

        // Core 1 runs at 95 against a threshold of 80, so it stops accepting users. Core 2 at 20
        // is preferred. One core with room is enough to hold off a scale-up.
        var oneBusy = AutoscaleRules.Decide(thresholds, [new(1, "a", Load(95), true), new(2, "b", Load(20), true)], now);
        Assert.False(oneBusy.Accepting[1]);
        Assert.Equal(2, oneBusy.Preferred);
        Assert.False(oneBusy.ScaleUp);

        // Every core stays over 80 for the whole five-second window, so another core is asked for.
        var allBusy = AutoscaleRules.Decide(thresholds, [new(1, "a", Load(95), false), new(2, "b", Load(95), true)], now);
        Assert.True(allBusy.ScaleUp);

        // A three-second gap proves nothing, so that core keeps taking users.
        var patchy = AutoscaleRules.Decide(thresholds, [new(1, "a", Load(95), false), new(2, "b", Load(95, 3, 4), true)], now);
        // Core 2 lacks samples at -3 s and -2 s. That leaves a gap from -4 s to -1 s inside the
        // window.
        Assert.True(patchy.Accepting[2]);
        Assert.False(patchy.ScaleUp);
    }

    [Fact]
    public async Task A_bootstrap_step_runs_once_per_fingerprint_and_a_failure_holds_back_only_its_chain()
    {
        var path = Path.Join(Directory.CreateTempSubdirectory().FullName, DeploymentBootstrapMarker.FileName);
        var runs = new List<string>();
        Task Run(string name) { runs.Add(name); return Task.CompletedTask; }
        // Each inner list is one chain. Core:join throws, so core:advertise behind it never runs,
        // but the admin chain is not held back.
        IReadOnlyList<DeploymentBootstrapStep>[] Chains(string password) =>
        [
            [new("admin-user", DeploymentBootstrapReader.Fingerprint("admin", password), _ => Run("admin-user"))],
            [new("core:join", "core", _ => throw new InvalidOperationException("core not up")), new("core:advertise", "core", _ => Run("advertise"))],
        ];
        // The marker is loaded from the file on every pass, and the runner saves it through the
        // delegate. Each pass therefore sees what the earlier passes completed.
        Task<DeploymentBootstrapOutcome> Pass(string password) => DeploymentBootstrapRunner.RunAsync(
            Chains(password), DeploymentBootstrapMarker.Load(path), m => m.Save(path), NullLogger.Instance, CancellationToken.None);

        var first = await Pass("first-password");
        Assert.Equal(["admin-user"], first.Completed);
        Assert.Equal("core:join", Assert.Single(first.Failed).Step);

        // Same fingerprint, so admin-user is skipped. Core:join fails again, and "advertise" never
        // appears in the runs.
        var again = await Pass("first-password");
        Assert.Empty(again.Completed);
        Assert.Equal(["admin-user"], runs);

        // A new password gives a new fingerprint, so admin-user runs a second time.
        await Pass("second-password");
        Assert.Equal(["admin-user", "admin-user"], runs);
    }
}
