using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Administers partitions: named groups of cores that own configurations and scheduled events. Every core may belong to
/// any number of partitions, and a partition holds any number of cores.
/// </summary>
public sealed class PartitionService
{
    private AppDbContext db;

    /// <summary>The longest a partition is called.</summary>
    public const int MaxNameLength = 200;

    /// <summary>Uses the given database context.</summary>
    public PartitionService(AppDbContext context)
    {
        db = context;
    }

    /// <summary>The partitions the console may see - the seeded default first, then by sort order and name.</summary>
    public async Task<List<PartitionDto>> ListAsync(IReadOnlySet<long> visible, Func<long, bool> canWrite, CancellationToken ct = default)
    {
        // Runs before the query so the default partition exists to be listed, if it is visible.
        await Partitions.EnsureDefaultAsync(db, ct);

        // The key 0/1 puts the default partition ahead of all others regardless of its sort order.
        var partitions = await db.Partition.AsNoTracking().Where(p => visible.Contains(p.Id!.Value))
                                 .OrderBy(p => p.IsDefault ? 0 : 1).ThenBy(p => p.SortOrder).ThenBy(p => p.Name)
                                 .ToListAsync(ct);
        var ids = partitions.Select(p => p.Id!.Value).ToList();
        var members = await db.PartitionInstance.AsNoTracking().Where(x => ids.Contains(x.PartitionId))
                              .Select(x => new { x.PartitionId, x.AtherInstanceModelId })
                              .ToListAsync(ct);
        // Only configurations of the listed partitions are fetched. ActiveConfigurationName
        // resolves only when that configuration is in one of them; otherwise it stays null.
        var configurations = await db.AudioNetworkConfiguration.AsNoTracking().Where(c => ids.Contains(c.PartitionId))
                                     .Select(c => new { c.Id, c.Name, c.PartitionId })
                                     .ToListAsync(ct);
        // Partitions with no events have no group here, so their EventCount falls back to 0.
        var events = await db.SchedulerEvent.AsNoTracking().Where(e => ids.Contains(e.PartitionId))
                             .GroupBy(e => e.PartitionId).Select(g => new { PartitionId = g.Key, Count = g.Count() })
                             .ToListAsync(ct);

        return partitions.Select(p => new PartitionDto
        {
            Id                    = p.Id!.Value,
            Name                  = p.Name,
            IsDefault             = p.IsDefault,
            IsEnabled             = p.IsEnabled,
            SortOrder             = p.SortOrder,
            ActiveConfigurationId = p.ActiveConfigurationId,
            ActiveConfigurationName = configurations.FirstOrDefault(c => c.Id == p.ActiveConfigurationId)?.Name,
            ActivatedAt           = p.ActivatedAt,
            InstanceIds           = members.Where(m => m.PartitionId == p.Id).Select(m => m.AtherInstanceModelId).OrderBy(i => i).ToList(),
            ConfigurationCount    = configurations.Count(c => c.PartitionId == p.Id),
            EventCount            = events.FirstOrDefault(e => e.PartitionId == p.Id)?.Count ?? 0,
            CanWrite              = canWrite(p.Id!.Value),
        }).ToList();
    }

    /// <summary>Creates a partition, optionally with its member cores.</summary>
    public async Task<PartitionModel> CreateAsync(PartitionSaveDto dto, CancellationToken ct = default)
    {
        var name = await ValidNameAsync(dto.Name, null, ct);

        await Partitions.EnsureDefaultAsync(db, ct);

        // A new partition sorts after every existing one.
        var next = (await db.Partition.MaxAsync(p => (int?)p.SortOrder, ct) ?? 0) + 1;

        var partition = new PartitionModel { Id = null, Name = name, IsEnabled = dto.IsEnabled, SortOrder = next };
        db.Partition.Add(partition);

        // Saved first so the database assigns the Id that SetInstancesAsync needs. If membership
        // is then refused, the partition stays created with no members.
        await db.SaveChangesAsync(ct);

        if (dto.InstanceIds is { Count: > 0 })
            await SetInstancesAsync(partition.Id!.Value, dto.InstanceIds, ct);

        return partition;
    }

    /// <summary>Changes a partition's name and enabled flag.</summary>
    public async Task<PartitionModel> UpdateAsync(long id, PartitionSaveDto dto, CancellationToken ct = default)
    {
        var partition = await db.Partition.FirstOrDefaultAsync(p => p.Id == id, ct) ?? throw new PartitionException("Partition not found.");

        partition.Name      = await ValidNameAsync(dto.Name, id, ct);
        partition.IsEnabled = dto.IsEnabled;
        // Saved before membership is checked, so a refused membership change still keeps the new
        // name and enabled flag.
        await db.SaveChangesAsync(ct);

        // A null `InstanceIds` means the caller isn't managing membership (a name/enabled save from the list), so it's left alone.
        if (dto.InstanceIds is not null)
            await SetInstancesAsync(id, dto.InstanceIds, ct);

        return partition;
    }

    /// <summary>
    /// Deletes a partition. The Default partition can't be deleted, and neither can one that still holds a configuration
    /// or a scheduled event - those have to be moved or deleted first.
    /// </summary>
    public async Task DeleteAsync(long id, CancellationToken ct = default)
    {
        var partition = await db.Partition.FirstOrDefaultAsync(p => p.Id == id, ct) ?? throw new PartitionException("Partition not found.");

        if (partition.IsDefault)
            throw new PartitionException("The Default partition cannot be deleted.", true);

        // Soft-deleted configurations and events count too.
        var configurations = await db.AudioNetworkConfiguration.IgnoreQueryFilters().CountAsync(c => c.PartitionId == id, ct);
        var events = await db.SchedulerEvent.IgnoreQueryFilters().CountAsync(e => e.PartitionId == id, ct);

        if (configurations > 0 || events > 0)
            throw new PartitionException($"\"{partition.Name}\" still has {configurations} configuration(s) and {events} scheduled event(s). Delete or move them first.", true);

        // Cores whose default partition is this one lose that default.
        var defaults = await db.CoreInstanceDefaults.Where(d => d.DefaultPartitionId == id).ToListAsync(ct);
        foreach (var d in defaults)
            d.DefaultPartitionId = null;

        db.Partition.Remove(partition);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Replaces the cores in a partition with the given set. The change is refused while a configuration in this partition
    /// still uses a removed core, or when a failover group would end up only partly in the partition.
    /// </summary>
    public async Task SetInstancesAsync(long id, IReadOnlyCollection<long> instanceIds, CancellationToken ct = default)
    {
        var partition = await db.Partition.FirstOrDefaultAsync(p => p.Id == id, ct) ?? throw new PartitionException("Partition not found.");

        var wanted = instanceIds.Distinct().ToHashSet();
        var known  = (await db.AtherInstance.AsNoTracking().Where(i => wanted.Contains(i.Id!.Value)).Select(i => i.Id!.Value).ToListAsync(ct)).ToHashSet();
        // Any unknown id refuses the whole change, naming every unknown id.
        var unknown = wanted.Except(known).ToList();
        if (unknown.Count > 0)
            throw new PartitionException($"Unknown instance(s): {string.Join(", ", unknown)}.");

        var current = await db.PartitionInstance.Where(x => x.PartitionId == id).ToListAsync(ct);
        var removed = current.Where(x => !wanted.Contains(x.AtherInstanceModelId)).ToList();
        // Only ids not already present are added. Re-saving the same set changes nothing, and an
        // empty set removes every member.
        var added   = wanted.Where(i => current.All(x => x.AtherInstanceModelId != i)).ToList();

        var blockers = new List<PartitionInstanceBlockerDto>();
        if (removed.Count > 0)
        {
            var removedIds = removed.Select(r => r.AtherInstanceModelId).ToList();
            // Soft-deleted configurations are included, and only configurations of this partition
            // block a removal. Configurations elsewhere don't stop a core leaving here.
            var links = await db.AtherInstanceAudioNetworkConfiguration.AsNoTracking().IgnoreQueryFilters()
                                .Join(db.AudioNetworkConfiguration.AsNoTracking().IgnoreQueryFilters(),
                                      j => (long?)j.AudioNetworkConfigurationModelId,
                                      c => c.Id,
                                      (j, c) => new { j, c })
                                .Where(x => x.c.PartitionId == id && removedIds.Contains(x.j.AtherInstanceModelId))
                                .Select(x => new { x.j.AtherInstanceModelId, x.c.Name })
                                .ToListAsync(ct);

            // One blocker per core, listing each configuration name once, sorted.
            foreach (var group in links.GroupBy(u => u.AtherInstanceModelId))
            {
                blockers.Add(new PartitionInstanceBlockerDto
                {
                    InstanceId     = group.Key,
                    InstanceName   = await InstanceNameAsync(group.Key, ct),
                    Configurations = group.Select(g => g.Name).Distinct().OrderBy(n => n).ToList(),
                });
            }
        }

        // Every core of a failover group must be in the same partitions: a group that would end up partly in this
        // partition blocks the save for each of its members left outside.
        var afterStay = current.Select(x => x.AtherInstanceModelId).Where(wanted.Contains).Concat(added).ToHashSet();
        var clusters = await db.RedundancyCluster.AsNoTracking().ToListAsync(ct);

        foreach (var cluster in clusters)
        {
            // Duplicates are dropped so the counts below compare distinct cores.
            var mates = RedundancyClusterService.MembersOf(cluster).Distinct().ToList();
            var here  = mates.Where(afterStay.Contains).ToList();
            if (here.Count == 0 || here.Count == mates.Count)
                continue;

            foreach (var outside in mates.Except(here))
            {
                // A core is reported only once. A core already blocked by a configuration, or by
                // an earlier group, keeps that first reason.
                if (blockers.Any(b => b.InstanceId == outside))
                    continue;

                blockers.Add(new PartitionInstanceBlockerDto
                {
                    InstanceId   = outside,
                    InstanceName = await InstanceNameAsync(outside, ct),
                    FailoverGroup = cluster.Name,
                });
            }
        }

        // Every blocker is gathered before throwing, so the caller sees all conflicts at once and
        // nothing is written.
        if (blockers.Count > 0)
            throw new PartitionException($"These changes to \"{partition.Name}\" can't be saved. A core can't leave a partition while a configuration there uses it, and every core of a failover group must be in the same partitions.", true, blockers);

        db.PartitionInstance.RemoveRange(removed);
        foreach (var instanceId in added)
            db.PartitionInstance.Add(new PartitionInstanceModel
            {
                Id                 = null,
                PartitionId        = id,
                AtherInstanceModelId = instanceId,
            });

        await db.SaveChangesAsync(ct);
    }

    /// <summary>Adds a core to a partition. Adding one already there does nothing.</summary>
    public async Task AssignAsync(long id, long instanceId, CancellationToken ct = default)
    {
        // An early return means a core already present triggers no failover-group expansion and no
        // save.
        var members = await Partitions.InstancesOfAsync(db, id, ct);
        if (members.Contains(instanceId))
            return;

        // The core joins together with every other member of its failover groups.
        var clusters = await db.RedundancyCluster.AsNoTracking()
                               .Where(c => c.ActiveInstanceId == instanceId || c.StandbyInstanceId == instanceId || c.WitnessInstanceId == instanceId)
                               .ToListAsync(ct);
        // The core itself is appended, so a core in no failover group is still added.
        var strands = clusters.SelectMany(RedundancyClusterService.MembersOf).Append(instanceId);

        // This still goes through all of SetInstancesAsync's checks. Existing members are passed
        // back in, so nothing is removed.
        await SetInstancesAsync(id, members.Concat(strands).Distinct().ToList(), ct);
    }

    /// <summary>Cores that belong to no partition.</summary>
    public async Task<List<OrphanInstanceDto>> OrphansAsync(CancellationToken ct = default)
    {
        // The core's own id must be set, and it must have no membership row anywhere.
        return await db.AtherInstance.AsNoTracking().Where(i => i.Id != null && !db.PartitionInstance.Any(x => x.AtherInstanceModelId == i.Id))
                       .OrderBy(i => i.Name)
                       .Select(i => new OrphanInstanceDto { Id = i.Id!.Value, Name = i.Name })
                       .ToListAsync(ct);
    }

    /// <summary>
    /// The cores of a configuration's partition that another enabled partition of theirs runs a different configuration
    /// on, one row per core and partition. Empty while the configuration isn't active.
    /// </summary>
    public async Task<List<ActivationConflictDto>> ActivationConflictsAsync(long configurationId, CancellationToken ct = default)
    {
        var configuration = await db.AudioNetworkConfiguration.AsNoTracking().FirstOrDefaultAsync(c => c.Id == configurationId, ct);
        // A missing or inactive configuration gives an empty list rather than an error.
        if (configuration is null || !(await ActiveConfigurations.IdsAsync(db, ct)).Contains(configurationId))
            return [];

        var instances = await Partitions.InstancesOfAsync(db, configuration.PartitionId, ct);

        // Each other enabled partition of one of these cores that has activated another configuration.
        var conflicts = await (from member in db.PartitionInstance.AsNoTracking()
                               join partition in db.Partition on member.PartitionId equals partition.Id
                               join other in db.AudioNetworkConfiguration on partition.ActiveConfigurationId equals other.Id
                               join instance in db.AtherInstance on member.AtherInstanceModelId equals instance.Id
                               where instances.Contains(member.AtherInstanceModelId)
                                     && partition.IsEnabled
                                     && partition.Id != configuration.PartitionId
                                     && other.Id != configurationId
                               select new ActivationConflictDto
                               {
                                   InstanceId        = member.AtherInstanceModelId,
                                   InstanceName      = instance.Name,
                                   PartitionId       = partition.Id!.Value,
                                   PartitionName     = partition.Name,
                                   ConfigurationId   = other.Id!.Value,
                                   ConfigurationName = other.Name,
                               })
                              .ToListAsync(ct);

        return conflicts.OrderBy(r => r.InstanceName).ThenBy(r => r.PartitionName).ToList();
    }

    /// <summary>
    /// Falls back to the id as text when the core has no row or name.
    /// </summary>
    private async Task<string> InstanceNameAsync(long id, CancellationToken ct)
        => await db.AtherInstance.AsNoTracking().Where(i => i.Id == id).Select(i => i.Name).FirstOrDefaultAsync(ct) ?? id.ToString();

    private async Task<string> ValidNameAsync(string? raw, long? self, CancellationToken ct)
    {
        // Null becomes empty and is rejected. Surrounding spaces are trimmed before the length
        // check and aren't stored. 200 characters pass; 201 are refused.
        var name = raw?.Trim() ?? string.Empty;
        if (name.Length == 0)
            throw new PartitionException("Give the partition a name.");
        if (name.Length > MaxNameLength)
            throw new PartitionException($"Partition names are at most {MaxNameLength} characters.");

        // Names are unique, compared ignoring case.
        var lower = name.ToLowerInvariant();
        // self excludes the partition's own row, so a rename to the same name or a change of case
        // passes. On create, self is null and every row is checked. "Studio" and "studio" clash.
        var taken = await db.Partition.AnyAsync(p => p.Id != self && p.Name.ToLower() == lower, ct);
        if (taken)
            throw new PartitionException($"A partition named \"{name}\" already exists.", true);

        return name;
    }
}
