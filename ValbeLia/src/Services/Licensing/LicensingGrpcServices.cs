using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using System.Security.Cryptography;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// GrpcCoreLicenseLink is a ICoreLicenseLink that reaches the Ather device it is directed at through the
/// device's gRPC client. Reading asks the device for its current license; pushing hands the license to the
/// allocation service's push-to-instance path. A device that is not connected yields null on reading.
/// </summary>
public sealed class GrpcCoreLicenseLink : ICoreLicenseLink
{
    private readonly AtherInstanceManager atherInstanceManager;
    private readonly IServiceScopeFactory scopeFactory;

    /// <summary>
    /// Creates the link. The allocation service it pushes through is scoped, so it is resolved per call from a
    /// freshly created scope rather than injected as a constructor dependency.
    /// </summary>
    /// <param name="atherInstanceManager">The gRPC client registry; selects the target device by instance id.</param>
    /// <param name="scopeFactory">Creates the scope the allocation service lives in for one push.</param>
    public GrpcCoreLicenseLink(AtherInstanceManager atherInstanceManager, IServiceScopeFactory scopeFactory)
    {
        this.atherInstanceManager = atherInstanceManager;
        this.scopeFactory = scopeFactory;
    }

    /// <summary>
    /// Reads the device's current license information, or null when the device has no client.
    /// </summary>
    /// <param name="instanceId">Which device to ask.</param>
    /// <param name="licenseId">Passed on to the device's license read.</param>
    /// <param name="ct">Cancellation.</param>
    /// <returns>The device's reported license info, or null.</returns>
    /// <exception cref="RpcException">The device rejected or failed the read.</exception>
    public async Task<LicenseInfo?> ReadAsync(long instanceId, string? licenseId, CancellationToken ct)
    {
        var client = atherInstanceManager.GetClient(instanceId);
        // A device without a client is never asked and yields null. Errors from a device that is
        // asked propagate to the caller.
        return client == null ? null : await client.GetCoreLicenseInfo(licenseId, ct);
    }

    /// <summary>
    /// Pushes the license to the device through the allocation service, in a scope of its own that is disposed
    /// once the push has finished.
    /// </summary>
    /// <param name="master">The master licence of the assignment to install.</param>
    /// <param name="assignment">The assignment to install for its instance.</param>
    /// <param name="expiryOverride">Omitted to let the allocation service decide the expiry, or given explicitly.</param>
    /// <param name="ct">Cancellation.</param>
    /// <returns>The outcome of the push.</returns>
    public async Task<LicenseInstancePushResult> PushAsync(MasterLicenseModel master, AssignedLicenseModel assignment, DateTimeOffset? expiryOverride, CancellationToken ct)
    {
        // The push is awaited inside the using, so the scope and its allocation service live until
        // the push completes. Returning the task unawaited would dispose them mid-push.
        using var scope = scopeFactory.CreateScope();
        var allocation = scope.ServiceProvider.GetRequiredService<LicenseAllocationService>();
        return await allocation.PushToInstanceAsync(master, assignment, expiryOverride, ct);
    }
}

/// <summary>
/// Holds a device to the licence Ather Admin holds and pushes it whenever they disagree.
/// </summary>
public sealed partial class LicenseResyncService
{
    private readonly IServiceScopeFactory scopeFactory;
    private readonly AtherInstanceManager atherInstanceManager;
    private readonly LicenseAllocationStateStore allocationState;
    private readonly LicenseResyncDebounce debounce;
    private readonly ICoreLicenseLink link;
    private readonly ILogger<LicenseResyncService> logger;
    private readonly SystemEventMonitor? monitor;

    /// <summary>
    /// The prefix of the condition a device's licence-sync problem is reported under, with the instance id
    /// appended.
    /// </summary>
    public const string ConditionPrefix = "license-sync/";

    /// <summary>
    /// Creates the service over the instances' gRPC clients and the allocation state kept for them.
    /// </summary>
    /// <param name="scopeFactory">Scope for reading the database without holding one across the call.</param>
    /// <param name="atherInstanceManager">The instances' gRPC clients.</param>
    /// <param name="allocationState">The allocation state kept per instance.</param>
    /// <param name="debounce">The suppression of repeated reconciliation requests.</param>
    /// <param name="link">The link the reconciliation reads the device and pushes to it through.</param>
    /// <param name="logger">For a device that could not be checked.</param>
    /// <param name="monitor">Raises and clears the condition on the console; may be null.</param>
    public LicenseResyncService(IServiceScopeFactory scopeFactory, AtherInstanceManager atherInstanceManager, LicenseAllocationStateStore allocationState, LicenseResyncDebounce debounce, ICoreLicenseLink link, ILogger<LicenseResyncService> logger, SystemEventMonitor? monitor = null)
    {
        this.scopeFactory = scopeFactory;
        this.atherInstanceManager = atherInstanceManager;
        this.allocationState = allocationState;
        this.debounce = debounce;
        this.link = link;
        this.logger = logger;
        this.monitor = monitor;
    }

    /// <summary>
    /// The condition id a device's licence-sync problem is reported under, for raising, filtering and clearing
    /// it from outside this service.
    /// </summary>
    /// <param name="instanceId">The device instance id.</param>
    /// <returns>The condition id.</returns>
    public static string ConditionId(long instanceId)
    {
        // For example, instance 42 yields "license-sync/42".
        return ConditionPrefix + instanceId;
    }

    /// <summary>
    /// Maps every instance that belongs to a member of a pooled cluster, including the instances of the member's
    /// redundancy cluster, to the name of that pooled cluster. Where an instance belongs to several, the cluster
    /// with the lowest id wins.
    /// </summary>
    /// <param name="context">Admin's own database, where the pools live.</param>
    /// <param name="ct">Cancellation.</param>
    /// <returns>Each pool-managed instance's id and the name of the pool it is managed against; empty when no pooled cluster owns a member.</returns>
    public static async Task<Dictionary<long, string>> PoolOfInstancesAsync(AppDbContext context, CancellationToken ct = default)
    {
        var managed = new Dictionary<long, string>();

        var pooledClusters = await context.LicensePool.AsNoTracking().Select(p => p.IntrameshClusterModelId).ToListAsync(ct);
        // With no pools, the cluster, member and redundancy queries are skipped entirely.
        if (pooledClusters.Count == 0)
            return managed;

        var names = await context.IntrameshCluster.AsNoTracking()
            .Where(c => c.Id != null && pooledClusters.Contains(c.Id.Value))
            .ToDictionaryAsync(c => c.Id!.Value, c => c.Name, ct);

        var members = await context.IntrameshClusterMember.AsNoTracking().Where(m => pooledClusters.Contains(m.IntrameshClusterModelId)).ToListAsync(ct);

        // Members without a redundancy cluster add no ids here. They still contribute their own
        // instance below.
        var redundancyIds = members.Where(m => m.RedundancyClusterModelId.HasValue).Select(m => m.RedundancyClusterModelId!.Value).ToList();
        var redundancies = await context.RedundancyCluster.AsNoTracking().Where(r => r.Id != null && redundancyIds.Contains(r.Id.Value)).ToListAsync(ct);
        var redundancyById = redundancies.ToDictionary(r => r.Id!.Value);

        // Ordering by cluster id together with TryAdd below means the first cluster to claim an
        // instance keeps it. For example, an instance in clusters 3 and 5 maps to the name of
        // cluster 3.
        foreach (var member in members.OrderBy(m => m.IntrameshClusterModelId))
        {
            // A pooled cluster with no matching cluster row still manages its instances, but under
            // an empty name.
            var clusterName = names.GetValueOrDefault(member.IntrameshClusterModelId) ?? string.Empty;
            // The member's own instance is appended after the instances of its redundancy cluster.
            // TryAdd ignores an instance already placed, so duplicates across members are
            // harmless.
            foreach (var instance in IntrameshClusterService.InstancesOfMember(member, redundancyById).Append(member.AtherInstanceModelId))
                managed.TryAdd(instance, clusterName);
        }

        return managed;
    }

    /// <summary>
    /// The ids of the pool-managed instances; see PoolOfInstancesAsync.
    /// </summary>
    /// <param name="context">Admin's own database, where the pools live.</param>
    /// <param name="ct">Cancellation.</param>
    /// <returns>Each pool-managed instance's id; empty when no pooled cluster owns a member.</returns>
    public static async Task<HashSet<long>> PoolManagedInstancesAsync(AppDbContext context, CancellationToken ct = default)
    {
        var pools = await PoolOfInstancesAsync(context, ct);
        return pools.Keys.ToHashSet();
    }

    /// <summary>
    /// Whether an instance is pool-managed.
    /// </summary>
    /// <param name="context">Admin's own database.</param>
    /// <param name="instanceId">The device instance id.</param>
    /// <param name="ct">Cancellation.</param>
    /// <returns>True when the instance is a member of a pool-managed cluster, false otherwise.</returns>
    public static async Task<bool> IsPoolManagedAsync(AppDbContext context, long instanceId, CancellationToken ct = default)
    {
        // Each call runs the full pool query, so the answer reflects the database at the moment of
        // the call.
        var pooled = await PoolManagedInstancesAsync(context, ct);
        return pooled.Contains(instanceId);
    }

    /// <summary>
    /// Reconciles one instance, in a scope of its own, so the context it reads through does not outlive the
    /// pass. A failure is logged and reported as a failed outcome rather than thrown.
    /// </summary>
    /// <param name="instanceId">The device instance id.</param>
    /// <param name="force">Whether to push even when the status looks right.</param>
    /// <param name="ct">Cancellation.</param>
    /// <returns>The outcome.</returns>
    public async Task<LicenseResyncOutcome> ReconcileAsync(long instanceId, bool force, CancellationToken ct)
    {
        // The filter lets cancellation of the caller's own token propagate. Any other
        // OperationCanceledException, such as one raised by a timeout, is treated as an ordinary
        // failure of this instance.
        try
        {
            // The scope and its context are disposed when this method leaves, whether the pass
            // returns or throws.
            using var scope = scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            return await ReconcileAsync(context, instanceId, force, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            // A device that will not answer fails only its own pass.
            logger.LogWarning(ex, "Could not check the license of instance {InstanceId} against Admin's assignment", instanceId);
            return new LicenseResyncOutcome(LicenseResyncStatus.Failed, LicenseAllocationService.DescribeFailure(ex), null);
        }
    }

    private async Task ClearConditionAsync(long instanceId, CancellationToken ct)
    {
        // Clearing is attempted only when the condition is active. With no monitor, nothing is
        // cleared.
        if (monitor != null && monitor.IsAdminConditionActive(ConditionId(instanceId)))
            await monitor.ClearAdminCondition(ConditionId(instanceId), null!, ct);
    }
}
