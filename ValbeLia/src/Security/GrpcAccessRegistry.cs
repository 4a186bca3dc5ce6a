using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Security;

/// <summary>
/// Live enforcement state that the gRPC interceptor reads on every call: each Ather Core's
/// <see cref="GrpcAuthMode"/>, and an in-memory instance-id → API-key map. KeysByInstance
/// holds the keys granted on the Core itself; InheritedKeysByInstance holds the keys of a
/// redundancy cluster's active member, handed to its standby and witness members.
/// </summary>
public static class GrpcAccessRegistry
{
    /// <summary>
    /// Each Ather Core's enforcement mode. A missing entry reads Off, the same as a
    /// Core that was never switched on.
    /// </summary>
    private static readonly ConcurrentDictionary<long, GrpcAuthMode> Modes = new();

    /// <summary>
    /// Sets this instance's mode; a null mode removes the entry, which then reads as Off.
    /// </summary>
    public static void SetMode(long instanceId, GrpcAuthMode? mode)
    {
        if (mode.HasValue)
            Modes[instanceId] = mode.Value;
        else
            Modes.TryRemove(instanceId, out _);
    }

    /// <summary>
    /// The interceptor's own read path. A Core this registry has no mode for falls to Off,
    /// the same as one that genuinely is Off.
    /// </summary>
    public static GrpcAuthMode ModeOf(long instanceId) =>
        Modes.GetValueOrDefault(instanceId, GrpcAuthMode.Off);

    /// <summary>
    /// Volatile and replaced as a whole reference by <see cref="ReloadAsync"/>, so readers
    /// always see one complete map.
    /// </summary>
    private static volatile Dictionary<long, List<Key>> KeysByInstance = new();

    /// <summary>
    /// Keys of a redundancy cluster's active member, keyed by its standby and witness
    /// members. When the caller has a grant in both maps, CoreTrust.PrefersInheritedKeys
    /// decides which one wins.
    /// </summary>
    private static volatile Dictionary<long, List<Key>> InheritedKeysByInstance = new();

    private sealed record Key(
        GrpcCredentialOwnerKind OwnerKind,
        string OwnerName,
        GrpcAuthRole Role,
        string ApiKey);

    /// <summary>
    /// Rebuilds both key maps from the grant tables and the redundancy clusters of the
    /// active configurations, then swaps them in.
    /// </summary>
    public static async Task ReloadAsync(AppDbContext context, CancellationToken cancellationToken = default)
    {
        // One join, both tables NoTracking; only allowed, unrevoked grants that carry a key.
        var rows = await context.GrpcCredentialAccess
            .AsNoTracking()
            .Join(context.GrpcCredential.AsNoTracking(),
                access => access.GrpcCredentialModelId,
                credential => (long?)credential.Id,
                (access, credential) => new { access, credential })
            .Where(x => x.access.Allowed && x.access.ApiKey != null && x.credential.RevokedUnixMs == null)
            .Select(x => new
            {
                x.access.AtherInstanceModelId,
                x.credential.OwnerKind,
                x.credential.OwnerName,
                x.credential.Role,
                x.access.ApiKey
            })
            .ToListAsync(cancellationToken);

        // The query only drops null keys, so empty keys are dropped here. Every stored key is
        // therefore non-empty.
        var byInstance = rows
            .Where(r => !string.IsNullOrEmpty(r.ApiKey))
            .GroupBy(r => r.AtherInstanceModelId);
        var keysByInstance = byInstance.ToDictionary(
            g => g.Key,
            g => g.Select(r => new Key(r.OwnerKind, r.OwnerName, r.Role, r.ApiKey!)).ToList());

        // The standby and witness of each cluster of an active configuration take over the
        // active member's keys.
        var inheritedKeysByInstance = new Dictionary<long, List<Key>>();
        var activeIds = await ActiveConfigurations.IdsAsync(context, cancellationToken);
        // With no active configuration the cluster query is skipped and the inherited map stays
        // empty.
        if (activeIds.Count > 0)
        {
            var clusters = await context.RedundancyCluster
                .AsNoTracking()
                .Where(c => activeIds.Contains(c.AudioNetworkConfigurationModelId))
                .ToListAsync(cancellationToken);
            foreach (var cluster in clusters)
            {
                // A cluster whose active member has no keys gives its other members nothing.
                if (!keysByInstance.TryGetValue(cluster.ActiveInstanceId, out var adminsKeys))
                    continue;
                foreach (var memberId in new[]
                    { (long?)cluster.StandbyInstanceId, cluster.WitnessInstanceId })
                {
                    // Skips a missing standby or witness, and a member that is the active one
                    // itself, so the active never inherits its own keys.
                    if (memberId is not { } id || id == cluster.ActiveInstanceId)
                        continue;
                    // The inherited entry is the active member's own key list, not a copy. A
                    // member named in several clusters keeps the last cluster's keys.
                    inheritedKeysByInstance[id] = adminsKeys;
                }
            }
        }

        // Each map is swapped in as one whole reference, and the code never changes a map after it
        // is published, so readers need no lock. The two swaps are separate writes.
        KeysByInstance = keysByInstance;
        InheritedKeysByInstance = inheritedKeysByInstance;
    }

    /// <summary>
    /// The no-DB read path, called by the interceptor on every call. Returns (true, null)
    /// when there is no caller or this Core's mode is Off; otherwise (false, key) with the
    /// caller's best key on this Core, or a null key when the caller has none.
    /// </summary>
    public static (bool, string?) ResolveForCall(long instanceId)
    {
        var caller = GrpcCaller.Current;
        if (caller is null || ModeOf(instanceId) == GrpcAuthMode.Off)
            return (true, null);

        // (false, null) means enforcement is on and the caller has no grant. This differs from
        // (true, null), which means no check applies.
        return (false, BestKey(instanceId, caller)?.ApiKey);
    }

    /// <summary>
    /// Every distinct key the caller may present to this instance: the best key, the best
    /// local key and the best inherited key. Empty when there is no caller or the mode is Off.
    /// </summary>
    public static IReadOnlyList<string> UserKeysForCall(long instanceId)
    {
        var caller = GrpcCaller.Current;
        if (caller is null || ModeOf(instanceId) == GrpcAuthMode.Off)
            return Array.Empty<string>();
        var best = BestKey(instanceId, caller)?.ApiKey;
        // best always equals one of the other two keys, so Distinct leaves at most two entries.
        return new[]
        {
            best,
            BestOf(KeysByInstance, instanceId, caller)?.ApiKey,
            BestOf(InheritedKeysByInstance, instanceId, caller)?.ApiKey
        }
            .Where(k => !string.IsNullOrEmpty(k))
            .Select(k => k!)
            .Distinct(StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>
    /// Required mode only: throws GrpcAccessDeniedException when the calling user has no
    /// grant for the given Core.
    /// </summary>
    public static void EnsureCallerMayUse(long instanceId)
    {
        var caller = GrpcCaller.Current;
        // Only Required mode can deny. Every other mode, or no caller, returns without a check.
        if (caller is null || ModeOf(instanceId) != GrpcAuthMode.Required)
            return;
        if (BestKey(instanceId, caller) is null)
            throw new GrpcAccessDeniedException(
                $"{caller.UserName} doesn't have access to this Ather Core.");
    }

    /// <summary>
    /// The grant that predominates for this caller on this Core: the local one, unless
    /// there is an inherited one and the Core prefers inherited keys.
    /// </summary>
    private static Key? BestKey(long instanceId, GrpcCaller caller)
    {
        var local = BestOf(KeysByInstance, instanceId, caller);
        var inherited = BestOf(InheritedKeysByInstance, instanceId, caller);
        if (local is null)
            return inherited;
        // PrefersInheritedKeys is asked only when both a local and an inherited grant exist.
        if (inherited is not null && CoreTrust.PrefersInheritedKeys(instanceId))
            return inherited;
        return local;
    }

    private static Key? BestOf(
        Dictionary<long, List<Key>> byInstance,
        long instanceId,
        GrpcCaller caller)
    {
        // An instance with no entry in this map yields no grant.
        if (!byInstance.TryGetValue(instanceId, out var keys))
            return null;
        // Peer grants are never returned. A local user matches AdminUser grants by name, ignoring
        // case. Anyone else matches ActiveDirectoryGroup grants through caller.Groups. The highest role by enum
        // value wins, and ties keep query order.
        return keys
            .Where(k => k.Role != GrpcAuthRole.Peer &&
                (caller.IsLocalUser
                    ? k.OwnerKind == GrpcCredentialOwnerKind.AdminUser &&
                      string.Equals(k.OwnerName, caller.UserName, StringComparison.OrdinalIgnoreCase)
                    : k.OwnerKind == GrpcCredentialOwnerKind.ActiveDirectoryGroup && caller.Groups.Contains(k.OwnerName)))
            .OrderByDescending(k => k.Role)
            .FirstOrDefault();
    }
}
