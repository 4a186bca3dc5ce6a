using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Services.Autoscale;
using ValbeLia.Startup;

namespace ValbeLia.Tests;

/// <summary>Rules of autoscaling (J17) and of the deployment bootstrap (J18).</summary>
public class OperationsTests
{
    [Fact]
    public void Autoscale_asks_for_a_core_only_when_every_core_is_busy_for_the_whole_window()
    {
        var now = DateTimeOffset.Parse("2026-01-01T00:00:10Z");
        var thresholds = new AutoscaleThresholds(80, 80, TimeSpan.FromSeconds(5));
        // One sample a second over the last six seconds; the skipped seconds leave a gap.
        IReadOnlyList<LoadPoint> Load(double cpu, params int[] skip) => Enumerable.Range(0, 7).Where(i => !skip.Contains(i))
            .Select(i => new LoadPoint(now.AddSeconds(i - 6), cpu, 10, 0)).ToList();

        var oneBusy = AutoscaleRules.Decide(thresholds, [new(1, "a", Load(95), true), new(2, "b", Load(20), true)], now);
        Assert.False(oneBusy.Accepting[1]);
        Assert.Equal(2, oneBusy.Preferred);
        Assert.False(oneBusy.ScaleUp);

        var allBusy = AutoscaleRules.Decide(thresholds, [new(1, "a", Load(95), false), new(2, "b", Load(95), true)], now);
        Assert.True(allBusy.ScaleUp);

        // A three-second gap proves nothing, so that core keeps taking users.
        var patchy = AutoscaleRules.Decide(thresholds, [new(1, "a", Load(95), false), new(2, "b", Load(95, 3, 4), true)], now);
        Assert.True(patchy.Accepting[2]);
        Assert.False(patchy.ScaleUp);
    }

    [Fact]
    public async Task A_bootstrap_step_runs_once_per_fingerprint_and_a_failure_holds_back_only_its_chain()
    {
        var path = Path.Join(Directory.CreateTempSubdirectory().FullName, DeploymentBootstrapMarker.FileName);
        var runs = new List<string>();
        Task Run(string name) { runs.Add(name); return Task.CompletedTask; }
        IReadOnlyList<DeploymentBootstrapStep>[] Chains(string password) =>
        [
            [new("admin-user", DeploymentBootstrapReader.Fingerprint("admin", password), _ => Run("admin-user"))],
            [new("core:join", "core", _ => throw new InvalidOperationException("core not up")), new("core:advertise", "core", _ => Run("advertise"))],
        ];
        Task<DeploymentBootstrapOutcome> Pass(string password) => DeploymentBootstrapRunner.RunAsync(
            Chains(password), DeploymentBootstrapMarker.Load(path), m => m.Save(path), NullLogger.Instance, CancellationToken.None);

        var first = await Pass("first-password");
        Assert.Equal(["admin-user"], first.Completed);
        Assert.Equal("core:join", Assert.Single(first.Failed).Step);

        var again = await Pass("first-password");
        Assert.Empty(again.Completed);
        Assert.Equal(["admin-user"], runs);

        await Pass("second-password");
        Assert.Equal(["admin-user", "admin-user"], runs);
    }
}
