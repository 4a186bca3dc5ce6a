using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Security;

/// <summary>
/// Pre-loaded in-memory copy of the administration policy (groups, grants,
/// tag rules, entity tags, directory mappings, partitions, memberships, and
/// the disabled-user set).
///
/// Warm-up: the snapshot is built once and held in memory until a mutation.
/// Invalidate() marks the snapshot stale. The next GetAsync notices this,
/// rebuilds from the database, and caches the result.
///
/// A short TTL is kept as a safety net, so a change made by another service
/// instance is picked up within that time.
/// </summary>
public static class AdminPolicyCache
{
    private static readonly TimeSpan MaxAge = TimeSpan.FromSeconds(15);
    private static readonly SemaphoreSlim Gate = new(1, 1);
    private static AdminPolicySnapshot? _snapshot;
    private static DateTimeOffset _loadedAt;
    private static long _version;
    /// <summary>
    /// Starts at -1 so it never equals _version, which starts at 0, and the first call always
    /// loads.
    /// </summary>
    private static long _loadedVersion = -1;

    static AdminPolicyCache()
    {
        // Any save through AppDbContext that touches access data marks the
        // policy dirty, so a missed explicit Invalidate() cannot leave stale
        // grants behind. Explicit calls remain as belt and braces.
        AppDbContext.AccessDataChanged += Invalidate;
    }

    /// <summary>Drop the snapshot so the next evaluation reloads. Call after
    /// any change to groups, grants, tag rules, entity tags, mappings, or
    /// partitions.</summary>
    public static void Invalidate()
    {
        // Bumping a counter instead of clearing the snapshot lets GetAsync spot an invalidation
        // that lands while a load is still running, because that load records the older version.
        Interlocked.Increment(ref _version);
    }

    public static async Task<AdminPolicySnapshot> GetAsync(AppDbContext context, CancellationToken ct = default)
    {
        // The field is read once so the checks and the return use the same snapshot even if
        // another caller replaces it meanwhile.
        var snapshot = _snapshot;
        if (snapshot is not null &&
            Interlocked.Read(ref _loadedVersion) == Interlocked.Read(ref _version) &&
            DateTimeOffset.UtcNow - _loadedAt < MaxAge)
        {
            return snapshot;
        }

        // Only one load runs at a time. Callers that were waiting re-check below and reuse the
        // snapshot the first caller built.
        await Gate.WaitAsync(ct);
        try
        {
            // Another caller may have refreshed while we waited.
            var version = Interlocked.Read(ref _version);
            if (_snapshot is not null &&
                _loadedVersion == version &&
                DateTimeOffset.UtcNow - _loadedAt < MaxAge)
            {
                return _snapshot;
            }

            var loaded = await LoadAsync(context, ct);
            // The version read before the load is recorded, so an invalidation
            // during the load still forces the next call to reload.
            _snapshot = loaded;
            // The age is counted from when the load finished, not from when it started.
            _loadedAt = DateTimeOffset.UtcNow;
            _loadedVersion = version;
            return loaded;
        }
        finally
        {
            // Released in finally so a failed or cancelled load cannot block later callers. The
            // previous snapshot stays in place and the next call tries again.
            Gate.Release();
        }
    }

    /// <summary>
    /// This bypasses the cache. The queries are awaited one after another because EF Core does not
    /// allow concurrent operations on one context.
    /// </summary>
    public static async Task<AdminPolicySnapshot> LoadAsync(AppDbContext context, CancellationToken ct = default)
    {
        var groups = await context.AdminGroup.AsNoTracking().ToListAsync(ct);
        var permissions = await context.AdminGroupPermission.AsNoTracking().ToListAsync(ct);
        var partitionGrants = await context.PartitionGrant.AsNoTracking().ToListAsync(ct);
        var partitionGrantPermissions = await context.PartitionGrantPermission.AsNoTracking().ToListAsync(ct);
        var instanceGrants = await context.InstanceGrant.AsNoTracking().ToListAsync(ct);
        var instanceGrantPermissions = await context.InstanceGrantPermission.AsNoTracking().ToListAsync(ct);
        var securityTags = await context.Tag.AsNoTracking()
            .Where(t => t.IsSecurity)
            .Select(t => t.Id!.Value)
            .ToListAsync(ct);
        // With no security tags, the filter matches nothing and both rules and tagRows come back
        // empty.
        var rules = await context.TagRule.AsNoTracking()
            .Where(r => securityTags.Contains(r.TagId))
            .ToListAsync(ct);
        // Entity types are normalised before grouping so different spellings share one key, and
        // repeated tag rows collapse through Distinct.
        var tagRows = await context.EntityTag.AsNoTracking()
            .Where(etag => securityTags.Contains(etag.TagId))
            .ToListAsync(ct);
        // With no partition flagged default, DefaultPartitionId falls back to 1. If several are
        // flagged, the first one returned wins.
        var partitions = await context.Partition.AsNoTracking()
            .Select(p => new { Id = p.Id!.Value, p.IsDefault })
            .ToListAsync(ct);
        var instancePartitions = await context.PartitionInstance.AsNoTracking()
            .Select(x => new { x.PartitionId, x.AtherInstanceModelId })
            .ToListAsync(ct);

        // A network configuration row maps to its partition. Query filters
        // are ignored so every configuration row still resolves to its
        // partition.
        var audioConfigurations = await context.AudioNetworkConfiguration.IgnoreQueryFilters().AsNoTracking()
            .Select(c => new { Id = c.Id!.Value, c.PartitionId })
            .ToListAsync(ct);
        var memberships = await context.AdminGroupMember.AsNoTracking().ToListAsync(ct);
        // External group names are trimmed so surrounding whitespace in a stored value does not
        // stop a match.
        var mappings = await context.AdminGroupDirectoryMapping.AsNoTracking().ToListAsync(ct);
        var disabledUsers = await context.AdminUser.AsNoTracking()
            .Where(u => u.Disabled)
            .Select(u => u.Id!.Value)
            .ToListAsync(ct);

        // Section names are grouped ignoring case, and duplicates keep the highest AccessLevel, so
        // "Users"=1 and "users"=3 become one entry of 3. A group without permission rows gets an
        // empty map.
        return new AdminPolicySnapshot
        {
            GroupPermissions = groups.ToDictionary(
                g => g.Id!.Value,
                g => (IReadOnlyDictionary<string, AccessLevels>)permissions
                    .Where(p => p.AdminGroupId == g.Id)
                    .GroupBy(p => p.Section, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(x => x.Key, x => x.Max(p => p.AccessLevel),
                        StringComparer.OrdinalIgnoreCase)),
            AdministratorGroups = groups.Where(g => g.IsAdministrators).Select(g => g.Id!.Value).ToHashSet(),
            PartitionGrants = partitionGrants.Select(g => new AdminGrant(
                g.PartitionId, g.PrincipalKind, g.PrincipalId, g.OverridePermissions,
                partitionGrantPermissions.Where(p => p.PartitionGrantId == g.Id)
                    .GroupBy(p => p.Section, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(x => x.Key, x => x.Max(p => p.AccessLevel),
                        StringComparer.OrdinalIgnoreCase))).ToList(),
            InstanceGrants = instanceGrants.Select(g => new AdminGrant(
                g.AtherInstanceModelId, g.PrincipalKind, g.PrincipalId, g.OverridePermissions,
                instanceGrantPermissions.Where(p => p.InstanceGrantId == g.Id)
                    .GroupBy(p => p.Section, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(x => x.Key, x => x.Max(p => p.AccessLevel),
                        StringComparer.OrdinalIgnoreCase))).ToList(),
            SecurityTagRules = securityTags.ToDictionary(
                id => id,
                id => (IReadOnlyList<AdminTagRule>)rules
                    .Where(r => r.TagId == id)
                    .Select(r => new AdminTagRule(r.PrincipalKind, r.PrincipalId, r.Effect, r.AccessLevel))
                    .ToList()),
            SecurityTagsByEntity = tagRows
                .GroupBy(e => (TagEntityTypes.Normalize(e.EntityType), e.EntityKey))
                .ToDictionary(g => g.Key, g => (IReadOnlyList<long>)g.Select(e => e.TagId).Distinct().ToList()),
            PartitionIds = partitions.Select(p => p.Id).ToList(),
            DefaultPartitionId = partitions.FirstOrDefault(p => p.IsDefault)?.Id ?? 1,
            PartitionsShown = await FeatureVisibility.IsShownAsync(context, "partitions", ct),
            InstancePartitions = instancePartitions
                .GroupBy(x => x.AtherInstanceModelId)
                .ToDictionary(g => g.Key, g => (IReadOnlySet<long>)g.Select(x => x.PartitionId).ToHashSet()),
            ConfigurationPartition = audioConfigurations
                .ToDictionary(c => c.Id, c => c.PartitionId),
            Memberships = memberships
                .GroupBy(m => (m.PrincipalKind, m.PrincipalId))
                .ToDictionary(g => g.Key, g => (IReadOnlySet<long>)g.Select(m => m.AdminGroupId).ToHashSet()),
            DirectoryMappings = mappings.Select(m => (m.DirectoryServerId, m.ExternalGroup.Trim(), m.AdminGroupId)).ToList(),
            GroupNames = groups.ToDictionary(g => g.Id!.Value, g => g.Name),
            DisabledUsers = disabledUsers.ToHashSet()
        };
    }
}
