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

/// <summary>
/// The key the machine signs licences with, as reported: its key id, its public half in base64 and PEM form,
/// where the key came from, when it was created and the id of the key it replaced.
/// </summary>
/// <param name="KeyId">The machine's key id.</param>
/// <param name="PublicKeyBase64">The public key, base64-encoded.</param>
/// <param name="PublicKeyPem">The public key as PEM.</param>
/// <param name="Source">The origin of the signing key.</param>
/// <param name="CreatedUnixMs">When the signing key was created, as Unix milliseconds.</param>
/// <param name="PreviousKeyId">The signing key's predecessor, or empty where there is none.</param>
public sealed record LicenseSigningKeyInfo(string KeyId, string PublicKeyBase64, string PublicKeyPem, LicenseSigningKeySource Source, long CreatedUnixMs, string PreviousKeyId);

/// <summary>
/// The key an Ather Admin service signs licences with. <see cref="Key"/> signs; <see cref="Spki"/> and
/// <see cref="KeyId"/> identify it, the id being derived from the key's public half.
/// </summary>
public sealed class LicenseSigningKey : IDisposable
{
    /// <summary>
    /// Creates the signing key from a key of known origin.
    /// </summary>
    /// <param name="key">The signing key.</param>
    /// <param name="source">Where the key came from.</param>
    /// <param name="createdUnixMs">When it was created, as Unix milliseconds.</param>
    /// <param name="previous">The key this one was minted to replace; it endorses the new key and is then disposed.</param>
    public LicenseSigningKey(ECDsa key, LicenseSigningKeySource source, long createdUnixMs, ECDsa? previous)
    {
        // This object owns the key and disposes it in Dispose.
        Key = key;
        Source = source;
        CreatedUnixMs = createdUnixMs;
        // The public half is exported once, so Spki and KeyId stay fixed for this object's
        // lifetime.
        Spki = key.ExportSubjectPublicKeyInfo();
        KeyId = LicenseSigner.KeyIdOf(Spki);

        // With no predecessor, PreviousKeyId and Endorsement stay null, and Info then carries a
        // null PreviousKeyId.
        if (previous != null)
        {
            // The predecessor's id and endorsement must be taken before it is disposed below,
            // since a disposed ECDsa can no longer export its public half or sign.
            PreviousKeyId = LicenseSigner.KeyIdOf(previous.ExportSubjectPublicKeyInfo());
            // The predecessor signs the new key's public half under a fixed context string, so
            // anyone holding the predecessor's public half can check that it vouched for this key.
            Endorsement = LicenseSigner.SignWithContext(previous, "ather-license-signer-v1", Spki);
            // Ownership of the predecessor passes to this constructor, so the caller must not use
            // its reference afterwards.
            previous.Dispose();
        }
    }

    /// <summary>
    /// The signing key itself, for <see cref="LicenseSigner"/> to use.
    /// </summary>
    public ECDsa Key { get; }

    /// <summary>
    /// The key's public half, as SubjectPublicKeyInfo.
    /// </summary>
    public byte[] Spki { get; }

    /// <summary>
    /// That key's id, derived from its public half.
    /// </summary>
    public string KeyId { get; }

    /// <summary>
    /// Where the key came from.
    /// </summary>
    public LicenseSigningKeySource Source { get; }

    /// <summary>
    /// When the key was created, in Unix milliseconds.
    /// </summary>
    public long CreatedUnixMs { get; }

    /// <summary>
    /// The key's predecessor, or null where the key was created with no predecessor.
    /// </summary>
    public string PreviousKeyId { get; }

    /// <summary>
    /// The predecessor's signature over this key's public half, or null where the key was created with no
    /// predecessor.
    /// </summary>
    public byte[] Endorsement { get; }

    /// <summary>
    /// The key's public description: its id, its public half in base64 and PEM form, its origin, its creation
    /// time and its predecessor's id.
    /// </summary>
    public LicenseSigningKeyInfo Info => new(
        KeyId,
        Convert.ToBase64String(Spki),
        PemEncoding.WriteString("PUBLIC KEY", Spki.AsSpan()),
        Source,
        CreatedUnixMs,
        PreviousKeyId);

    /// <summary>
    /// Releases the key's handle.
    /// </summary>
    public void Dispose() => Key.Dispose();
}
