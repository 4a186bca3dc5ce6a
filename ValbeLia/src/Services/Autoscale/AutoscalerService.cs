using System.Collections.Concurrent;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services.Autoscale;

/// <summary>
/// Watches the load of every core in a cluster whose autoscale policy is on, decides with
/// AutoscaleRules which cores take new users, and asks CoreProvisioner for another core when
/// all of them are busy. Only the Admin holding the cluster's lease scales it. Without a
/// Kubernetes cluster there is nothing to scale, and Status says so.
/// </summary>
public sealed class AutoscalerService : BackgroundService
{
    /// <summary>
    /// A pass starts one Tick after the previous pass has finished, so HoldLeaseAsync is called
    /// about once a second, well inside the 15 s LeaseDuration passed with it.
    /// </summary>
    private static readonly TimeSpan Tick = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan LeaseDuration = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Wait before reopening a load stream, whether the stream ended, failed, or the core's client
    /// was missing or not alive.
    /// </summary>
    private static readonly TimeSpan Reconnect = TimeSpan.FromSeconds(5);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IKubernetesCluster _kubernetes;
    private readonly CoreProvisioner _provisioner;
    private readonly AtherInstanceManager _instances;
    private readonly ILogger<AutoscalerService> _logger;

    /// <summary>
    /// Machine name plus process id, so two processes on one host hold leases under different
    /// names.
    /// </summary>
    private readonly string _holder = $"{Environment.MachineName}-{Environment.ProcessId}";
    /// <summary>
    /// Only _windows is concurrent because SampleAsync tasks add samples from other threads. The
    /// plain dictionaries are touched only by PassAsync and the shutdown cleanup, and passes never
    /// overlap because the loop awaits each one.
    /// </summary>
    private readonly ConcurrentDictionary<long, LoadWindow> _windows = new();
    private readonly Dictionary<long, CancellationTokenSource> _sampling = new();
    private readonly Dictionary<long, bool> _accepting = new();
    private readonly Dictionary<long, Task<ProvisionOutcome>> _provisioning = new();
    private readonly Dictionary<long, DateTimeOffset> _lastScaleAt = new();

    /// <summary>
    /// Each pass swaps in a whole new status object, and volatile lets Status readers on other
    /// threads see the latest one.
    /// </summary>
    private volatile AutoscalerStatus _status;

    public AutoscalerService(IServiceScopeFactory scopeFactory, IKubernetesCluster kubernetes,
        CoreProvisioner provisioner, AtherInstanceManager instances, ILogger<AutoscalerService> logger)
    {
        _scopeFactory = scopeFactory;
        _kubernetes = kubernetes;
        _provisioner = provisioner;
        _instances = instances;
        _logger = logger;
        // Until the first pass ends, Status reports only whether Kubernetes is there, with no
        // leadership and no clusters.
        _status = new AutoscalerStatus(kubernetes.Available, false, []);
    }

    /// <summary>The autoscaler as of its last pass.</summary>
    public AutoscalerStatus Status => _status;

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The service ends at once here, so Status keeps the constructor's value for the process
        // lifetime.
        if (!_kubernetes.Available)
        {
            _logger.LogInformation("Autoscaling: no Kubernetes cluster, so no cluster is scaled");
            return;
        }

        try
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // A failed pass is logged and the next one runs after Tick; cancellation is not
                // caught here so shutdown ends the loop.
                try
                {
                    await PassAsync(stoppingToken);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogWarning(ex, "Autoscaling: pass failed");
                }

                await Task.Delay(Tick, stoppingToken);
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
        finally
        {
            // Stops every load stream that SampleOnly started once the loop has ended.
            foreach (var cts in _sampling.Values)
            {
                cts.Cancel();
            }
        }
    }

    /// <summary>
    /// Reads policies, names and members in one short scope and then works on these copies, so no
    /// context is open across the lease and provisioning calls.
    /// </summary>
    private async Task PassAsync(CancellationToken ct)
    {
        List<AutoscalePolicyModel> policies;
        Dictionary<long, string> clusterNames;
        List<(long ClusterId, long InstanceId, string Name, string GrpcUri)> members;
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            policies = await db.AutoscalePolicy.AsNoTracking().Where(p => p.Enabled).ToListAsync(ct);
            // With no enabled policy, clusterIds is empty, members comes back empty and SampleOnly
            // stops every stream.
            var clusterIds = policies.Select(p => p.IntrameshClusterModelId).ToList();
            clusterNames = await db.IntrameshCluster.AsNoTracking()
                .Where(c => clusterIds.Contains(c.Id!.Value))
                .ToDictionaryAsync(c => c.Id!.Value, c => c.Name, ct);
            members = (await (from m in db.IntrameshClusterMember.AsNoTracking()
                              join i in db.AtherInstance.AsNoTracking() on m.AtherInstanceModelId equals i.Id
                              where clusterIds.Contains(m.IntrameshClusterModelId)
                              select new { m.IntrameshClusterModelId, m.AtherInstanceModelId, i.Name, i.GrpcUri })
                    .ToListAsync(ct))
                .Select(x => (x.IntrameshClusterModelId, x.AtherInstanceModelId, x.Name, x.GrpcUri))
                .ToList();
        }

        // Only members of clusters with an enabled policy are sampled; cores of other clusters
        // lose their stream, window and accepting flag.
        SampleOnly(members.Select(m => m.InstanceId).ToHashSet(), ct);

        var now = DateTimeOffset.UtcNow;
        var leader = false;
        var clusters = new List<AutoscaleClusterStatus>();
        foreach (var policy in policies)
        {
            var clusterId = policy.IntrameshClusterModelId;
            // The lease is tried for every enabled policy on every pass, but only a cluster whose
            // lease is held here may scale up. Accepting flags and status are computed either way.
            var held = await _kubernetes.HoldLeaseAsync(policy.Namespace, $"{policy.StatefulSetName}-autoscaler", _holder, LeaseDuration, ct);
            // The process counts as leader if it held any lease this pass.
            leader |= held;

            var cores = members.Where(m => m.ClusterId == clusterId)
                .Select(m => new CoreLoad(m.InstanceId, m.Name, Window(m.InstanceId).Snapshot(), _accepting.GetValueOrDefault(m.InstanceId, true)))
                .ToList();
            var thresholds = new AutoscaleThresholds(policy.CpuThresholdPercent, policy.MemoryThresholdPercent, TimeSpan.FromSeconds(policy.SustainSeconds));
            var decision = AutoscaleRules.Decide(thresholds, cores, now);
            // Stored so the next pass hands Decide its own previous choice through CoreLoad.
            foreach (var (instanceId, accepting) in decision.Accepting)
            {
                _accepting[instanceId] = accepting;
            }

            // A finished provision is cleared on the next pass after it completes, which keeps at
            // most one provision per cluster running. A failure is only logged.
            if (_provisioning.TryGetValue(clusterId, out var running) && running.IsCompleted)
            {
                _provisioning.Remove(clusterId);
                if (running.IsFaulted)
                {
                    _logger.LogWarning(running.Exception, "Autoscaling: adding a core to cluster {Id} failed", clusterId);
                }
            }

            // A cluster never scaled counts as cooled down. The time is stamped when provisioning
            // starts and kept even if it fails. For example, with CooldownSeconds 120 and a start
            // at t, the next scale-up may begin at t + 120 s.
            var cooledDown = !_lastScaleAt.TryGetValue(clusterId, out var last) || now - last >= TimeSpan.FromSeconds(policy.CooldownSeconds);
            if (held && decision.ScaleUp && !_provisioning.ContainsKey(clusterId) && cooledDown)
            {
                _lastScaleAt[clusterId] = now;
                // Falls back to the cluster id as text when the cluster has no name row.
                var name = clusterNames.GetValueOrDefault(clusterId, clusterId.ToString());
                // Task.Run keeps the pass from waiting on provisioning, and ct is the stopping
                // token, so shutdown cancels it.
                _provisioning[clusterId] = Task.Run(() => _provisioner.ProvisionAsync(policy, name, decision.Reason, ct), ct);
            }

            clusters.Add(new AutoscaleClusterStatus(
                clusterId,
                policy.Enabled,
                _provisioning.ContainsKey(clusterId),
                decision.Preferred is not null,
                decision.Reason,
                _lastScaleAt.TryGetValue(clusterId, out var at) ? at : null,
                members.Where(m => m.ClusterId == clusterId).Select(m =>
                {
                    // Latest by arrival time; null while the core has sent nothing.
                    var latest = Window(m.InstanceId).Snapshot().OrderBy(p => p.At).LastOrDefault();
                    // The ordinal gives the public URL below; without one the URL is "".
                    var ordinal = CoreProvisioner.OrdinalOf(policy, m.GrpcUri);
                    return new AutoscaleCoreStatus(
                        m.InstanceId,
                        m.Name,
                        ordinal,
                        latest?.Cpu,
                        latest?.Memory,
                        latest?.Connections,
                        decision.Accepting.GetValueOrDefault(m.InstanceId),
                        decision.Busy.Contains(m.InstanceId),
                        latest is not null && now - latest.At <= AutoscaleRules.MaxGap * 2,
                        ordinal is int n ? CoreProvisioner.PublicUrl(policy, n, null, null) ?? "" : "");
                }).ToList()));
        }

        _status = new AutoscalerStatus(true, leader, clusters);
    }

    /// <summary>
    /// Creates an empty window on first use, both from passes and from sampler tasks.
    /// </summary>
    private LoadWindow Window(long instanceId) => _windows.GetOrAdd(instanceId, _ => new LoadWindow());

    /// <summary>Streams load from each of these cores, and stops the streams of any others.</summary>
    private void SampleOnly(HashSet<long> instanceIds, CancellationToken ct)
    {
        // Keys are copied first because the loop removes from _sampling.
        foreach (var gone in _sampling.Keys.Where(id => !instanceIds.Contains(id)).ToList())
        {
            _sampling[gone].Cancel();
            _sampling.Remove(gone);
            _windows.TryRemove(gone, out _);
            _accepting.Remove(gone);
        }

        foreach (var id in instanceIds.Where(id => !_sampling.ContainsKey(id)))
        {
            // Linked to the stopping token, so a stream stops on its own cancel or on shutdown.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            _sampling[id] = cts;
            // Not awaited; SampleAsync handles its own failures and loops until its token is
            // cancelled.
            _ = SampleAsync(id, cts.Token);
        }
    }

    private async Task SampleAsync(long instanceId, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                var client = _instances.GetClient(instanceId);
                if (client is not null && client.IsAlive)
                {
                    using var call = new global::ValbeLia.Protos.SystemService.SystemServiceClient(client.Channel)
                        .StreamLoad(new StreamLoadRequest { IntervalMs = 1000 }, cancellationToken: ct);
                    await foreach (var sample in call.ResponseStream.ReadAllAsync(ct))
                    {
                        // Stamped on arrival, so AutoscaleRules compares it with this clock.
                        Window(instanceId).Add(new LoadPoint(DateTimeOffset.UtcNow, sample.CpuPercent, sample.MemoryPercent, (int)sample.ClientConnections));
                    }
                }

                // Also reached when a stream ends normally, so a closed stream reopens after
                // Reconnect.
                await Task.Delay(Reconnect, ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return;
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Autoscaling: load stream of instance {Id} ended", instanceId);
                // The delay itself throws if cancellation arrives while waiting.
                try { await Task.Delay(Reconnect, ct); } catch (OperationCanceledException) { return; }
            }
        }
    }
}
