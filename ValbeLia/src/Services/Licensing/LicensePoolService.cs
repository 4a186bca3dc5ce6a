/*
 * Keeps per-cluster licence pools inside a licence profile, checks that pools plus per-core
 * allocations fit within the master licence, reports each pool's state, and re-shares allocations
 * among pooled cores. PoolsOfProfileAsync is the shared query behind sizing, saving, status and
 * rebalancing. PlanAsync combines one pool row with the profile's allocations and, optionally,
 * live usage probed from each core, and hands them to LicensePoolPlanner. RebalanceAsync writes
 * the planned targets into allocation rows, saves them, and rebuilds assignments from the master.
 * It then pushes first to cores that give licences back and then to cores that gain. Admin
 * conditions keyed by ConditionId are raised for each pressured item, and any pool condition not
 * raised in that pass is cleared.
 */
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using SystemEventCategory = ValbeLia.Models.Enums.SystemEventCategory;
using SystemEventSeverity = ValbeLia.Models.Enums.SystemEventSeverity;

namespace ValbeLia.Services.Licensing
{
    public sealed class LicensePoolService
    {
        private readonly AppDbContext _context;
        private readonly LicenseAllocationService _allocation;
        /// <summary>
        /// Reads a core's current licence usage. A null reply leaves that core's usage null in the
        /// plan and in the status.
        /// </summary>
        private readonly ILicenseUsageProbe _probe;
        /// <summary>
        /// Turns each core's running refusal total into the refused-since value passed to the
        /// planner.
        /// </summary>
        private readonly LicensePoolUsageMemory _memory;
        /// <summary>
        /// Every use checks for null first, so without a monitor no conditions are raised or
        /// cleared and everything else runs unchanged.
        /// </summary>
        private readonly SystemEventMonitor? _monitor;
        private readonly ILogger<LicensePoolService> _logger;

        /// <summary>The prefix of every pool's admin-condition id.</summary>
        public const string ConditionPrefix = "license-pool/";

        public LicensePoolService(AppDbContext context, LicenseAllocationService allocation, ILicenseUsageProbe probe, LicensePoolUsageMemory memory, SystemEventMonitor monitor, ILogger<LicensePoolService> logger)
        {
            _context = context;
            _allocation = allocation;
            _probe = probe;
            _memory = memory;
            _monitor = monitor;
            _logger = logger;
        }

        /// <summary>The admin-condition id of one licence item's shortfall in one pool.</summary>
        public static string ConditionId(long clusterId, string item) => $"{ConditionPrefix}{clusterId}/{item}";

        /// <summary>A licence set filed in the item order.</summary>
        public static string SerializeSet(IReadOnlyDictionary<string, int> quantities) =>
            string.Join(",", LicenseItems.All.Where(quantities.ContainsKey)
                .Select(k => k + "=" + quantities[k].ToString(CultureInfo.InvariantCulture)));

        /// <summary>A profile's pools, with their members.</summary>
        static async Task<List<PoolRow>> PoolsOfProfileAsync(AppDbContext context, long profileId, CancellationToken ct)
        {
            // A pool belongs to the profile when its cluster's configuration points at the
            // profile, so the result spans every configuration of that profile. Callers that need
            // a single configuration filter afterwards.
            List<LicensePoolModel> found = await context.LicensePool
                .Include(p => p.Cluster).ThenInclude(c => c.Members)
                .Where(p => context.AudioNetworkConfiguration.Any(c => c.Id == p.Cluster.AudioNetworkConfigurationModelId
                    && c.LicenseProfileModelId == profileId))
                .ToListAsync(ct);
            // Members are reduced to core instance ids. A cluster whose member list was not
            // loaded, or is null, yields an empty member list.
            return found.Select(p => new PoolRow(p, p.Cluster,
                    (p.Cluster.Members ?? new List<IntrameshClusterMemberModel>()).Select(m => m.AtherInstanceModelId).ToList()))
                .ToList();
        }

        /// <summary>Every pool of a profile, with the members that draw on it and its quantities.</summary>
        public static async Task<List<(IReadOnlyDictionary<string, int> quantities, IReadOnlyList<long> members)>> PoolSizesAsync(
            AppDbContext context, long profileId, CancellationToken ct = default)
        {
            List<PoolRow> rows = await PoolsOfProfileAsync(context, profileId, ct);
            // A pool whose stored quantities parse to null is reported with an empty quantity map
            // rather than skipped.
            return rows.Select(p => ((IReadOnlyDictionary<string, int>)(LicenseItems.Parse(p.Pool.QUANTITIES)
                ?? new Dictionary<string, int>()), (IReadOnlyList<long>)p.Members)).ToList();
        }

        /// <summary>The items a profile's pools set aside, per core.</summary>
        public static async Task<Dictionary<long, HashSet<string>>> ManagedItemsAsync(
            AppDbContext context, long profileId, CancellationToken ct = default)
        {
            // Maps each core id to the union of item keys from every pool it is a member of. A
            // core in two pools gets the keys of both.
            Dictionary<long, HashSet<string>> managed = new();
            foreach (PoolRow row in await PoolsOfProfileAsync(context, profileId, ct))
            {
                IReadOnlyDictionary<string, int> quantities = LicenseItems.Parse(row.Pool.QUANTITIES)
                    ?? new Dictionary<string, int>();
                foreach (long instanceId in row.Members)
                {
                    if (!managed.TryGetValue(instanceId, out HashSet<string>? items))
                        managed[instanceId] = items = new HashSet<string>(StringComparer.Ordinal);
                    items.UnionWith(quantities.Keys);
                }
            }
            return managed;
        }

        /// <summary>What the pools set aside, summed, plus what each core is allocated of the items
        /// no pool of its own covers.</summary>
        public static IReadOnlyDictionary<string, int> Committed(
            IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> allocations,
            IEnumerable<(IReadOnlyDictionary<string, int> quantities, IReadOnlyList<long> members)> pools)
        {
            // Materialised because the list is scanned again for every core and item below.
            List<(IReadOnlyDictionary<string, int> quantities, IReadOnlyList<long> members)> poolList = pools.ToList();
            Dictionary<string, int> total = new(StringComparer.Ordinal);
            // Every known item starts at zero, so the result always has an entry for each of them.
            foreach (string item in LicenseItems.All)
                total[item] = 0;
            foreach ((IReadOnlyDictionary<string, int> quantities, IReadOnlyList<long> _) in poolList)
            {
                foreach ((string item, int quantity) in quantities)
                {
                    // Pool items outside LicenseItems.All are ignored, and negative pool
                    // quantities count as zero.
                    if (total.ContainsKey(item))
                        total[item] += Math.Max(0, quantity);
                }
            }
            // A core's allocation of an item is added only when none of the pools it belongs to
            // lists that item. Example: a pool {intramesh_cores=4} with members 1 and 2, core 1
            // allocated 1 intramesh core, and unpooled core 3 allocated 2. The total is then 4 + 2
            // = 6, because core 1's own 1 is already inside the pool.
            foreach ((long instanceId, IReadOnlyDictionary<string, int> allocated) in allocations)
            {
                foreach (string item in LicenseItems.All)
                {
                    bool pooled = poolList.Any(p => p.members.Contains(instanceId) && p.quantities.ContainsKey(item));
                    if (!pooled)
                        total[item] += LicenseItems.Get(allocated, item);
                }
            }
            return total;
        }

        /// <summary>The profile an audio-network configuration draws its licences from — the default
        /// one for a configuration never yet given any.</summary>
        static async Task<long> ProfileOfConfigurationAsync(AppDbContext context, long configurationId, CancellationToken ct)
        {
            // A configuration id that does not exist stops the caller with a LicensePoolException.
            AudioNetworkConfigurationModel configuration =
                await context.AudioNetworkConfiguration.AsNoTracking()
                    .FirstOrDefaultAsync(c => c.Id == configurationId, ct)
                ?? throw new LicensePoolException("Configuration not found.");
            // A configuration with no profile set falls back to the id of the profile returned by
            // EnsureDefaultAsync.
            return configuration.LicenseProfileModelId
                ?? (await LicenseProfileService.EnsureDefaultAsync(context, ct)).Id!.Value;
        }

        /// <summary>
        /// Reads the profile's allocations untracked, keyed by core id, with unparsable quantities
        /// turned into empty maps. ToDictionary throws if a profile holds two rows for the same
        /// core.
        /// </summary>
        static async Task<Dictionary<long, IReadOnlyDictionary<string, int>>> AllocationsAsync(
            AppDbContext context, long profileId, CancellationToken ct)
        {
            List<LicenseProfileAllocationModel> rows = await context.LicenseProfileAllocation.AsNoTracking()
                .Where(a => a.LicenseProfileModelId == profileId).ToListAsync(ct);
            return rows.ToDictionary(a => a.AtherInstanceModelId,
                a => LicenseItems.Parse(a.QUANTITIES) ?? new Dictionary<string, int>());
        }

        /// <summary>Saves, or replaces, a cluster's pool. Raises when the pools and the profile's
        /// allocations, off the master licence, would need more than it holds.</summary>
        public async Task SaveAsync(long configurationId, long clusterId, IReadOnlyDictionary<string, int> quantities,
            IReadOnlyDictionary<string, int>? headroom, CancellationToken ct = default)
        {
            // The cluster must belong to the given configuration. Its members are loaded so the
            // new pool can be counted against them below.
            IntrameshClusterModel cluster = await _context.IntrameshCluster.Include(c => c.Members!)
                    .FirstOrDefaultAsync(c => c.Id == clusterId && c.AudioNetworkConfigurationModelId == configurationId, ct)
                ?? throw new LicensePoolException("Intramesh cluster not found.");
            // Only per-core items are kept, after passing through LicenseItems.Clean, and they are
            // keyed ordinally.
            Dictionary<string, int> clean = LicenseItems.Clean(quantities.Where(q => LicenseItems.PerCore.Contains(q.Key)))
                .ToDictionary(q => q.Key, q => q.Value, StringComparer.Ordinal);
            // A pool is rejected unless it names a quantity of intramesh cores.
            if (!clean.ContainsKey("intramesh_cores"))
                throw new LicensePoolException("A pool needs a number of intramesh cores.");
            // Headroom is optional. Entries that are not per-core items, or that are negative, are
            // dropped silently rather than rejected.
            Dictionary<string, int> cleanHeadroom = (headroom ?? new Dictionary<string, int>())
                .Where(h => LicenseItems.PerCore.Contains(h.Key) && h.Value >= 0)
                .ToDictionary(h => h.Key, h => h.Value, StringComparer.Ordinal);
            long profileId = await ProfileOfConfigurationAsync(_context, configurationId, ct);
            MasterLicenseModel master = await LicenseProfileService.GlobalMasterAsync(_context, ct)
                ?? throw new LicensePoolException("There is no licence to set a pool aside from.");
            List<PoolRow> existing = await PoolsOfProfileAsync(_context, profileId, ct);
            // The cluster's current pool is left out and the proposed one is added in its place.
            // Replacing a pool therefore counts only its new size, not the old and new sizes
            // together.
            IEnumerable<(IReadOnlyDictionary<string, int> quantities, IReadOnlyList<long> members)> pools =
                existing.Where(p => p.Cluster.Id != clusterId)
                    .Select(p => ((IReadOnlyDictionary<string, int>)(LicenseItems.Parse(p.Pool.QUANTITIES)
                        ?? new Dictionary<string, int>()), p.Members))
                    .Append(((IReadOnlyDictionary<string, int>)clean,
                        (IReadOnlyList<long>)(cluster.Members?.Select(m => m.AtherInstanceModelId).ToList() ?? new List<long>())));
            // The check runs against the whole profile, so growing one pool can fail because of
            // other pools or unpooled allocations.
            IReadOnlyDictionary<string, int> committed = Committed(
                await AllocationsAsync(_context, profileId, ct), pools);
            // Any item where the committed total exceeds the master licence aborts the save before
            // anything is written.
            IReadOnlyList<LicenseItemOverage> over = LicenseItems.Over(LicenseItems.Of(master), committed);
            if (over.Count > 0)
                throw new LicensePoolException(
                    "The pools and allocations need more than the licence has: " + LicenseItems.Describe(over) + ".");
            // One pool per cluster: an existing row is updated, otherwise a new one is added with
            // a null id for the store to fill.
            LicensePoolModel? pool = await _context.LicensePool.FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, ct);
            pool ??= _context.LicensePool.Add(new LicensePoolModel
            {
                Id = null,
                IntrameshClusterModelId = clusterId
            }).Entity;
            pool.QUANTITIES = SerializeSet(clean);
            // An empty headroom set is stored as null rather than as an empty string.
            pool.HEADROOM = cleanHeadroom.Count == 0 ? null : SerializeSet(cleanHeadroom);
            pool.UpdatedAt = DateTimeOffset.UtcNow;
            await _context.SaveChangesAsync(ct);
        }

        /// <summary>Drops a cluster's pool, putting its licences back for the cores to take.</summary>
        public async Task DeleteAsync(long configurationId, long clusterId, CancellationToken ct = default)
        {
            // The pool is matched by cluster and by the cluster's configuration, so an id pair
            // that does not fit together finds nothing.
            LicensePoolModel? pool = await _context.LicensePool.Include(p => p.Cluster)
                .FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId
                    && p.Cluster.AudioNetworkConfigurationModelId == configurationId, ct);
            // A missing pool returns quietly, and its conditions are left as they are.
            if (pool == null) return;
            _context.LicensePool.Remove(pool);
            await _context.SaveChangesAsync(ct);
            // Passes an empty exception set under this cluster's prefix, so every condition of
            // this pool is meant to be cleared once the row is gone.
            if (_monitor != null) await _monitor.ClearAdminConditionsExcept($"{ConditionPrefix}{clusterId}/", new HashSet<string>(), ct);
        }

        /// <summary>
        /// Returns null when the probe gives no reply. Otherwise it returns the core's known items
        /// with their licensed and demo use and refusals since the last reading.
        /// </summary>
        async Task<IReadOnlyDictionary<string, PoolItemUse>?> UsageAsync(AtherInstanceModel instance, CancellationToken ct)
        {
            GetLicenseUsageResponse? read = await _probe.GetUsageAsync(instance, ct);
            // Items the probe reports that LicenseItems does not know are dropped. A duplicate
            // item in one reply would make ToDictionary throw.
            return read?.Items.Where(i => LicenseItems.IsKnown(i.Item))
                .ToDictionary(i => i.Item, i => new PoolItemUse(i.UsedLicensed, i.UsedDemo, _memory.RefusedSince(instance.Id!.Value, i.Item, i.RefusedTotal)),
                    StringComparer.Ordinal);
        }

        async Task<(PoolPlan plan, List<PoolMember> members)> PlanAsync(PoolRow row,
            IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> allocations, bool probeCores, CancellationToken ct)
        {
            // Only member ids that match an existing core produce a PoolMember. The others are
            // simply absent from the plan.
            List<AtherInstanceModel> fetched = await _context.AtherInstance.AsNoTracking()
                .Where(i => i.Id != null && row.Members.Contains(i.Id.Value))
                .ToListAsync(ct);
            List<PoolMember> members = new();
            // Cores are handled in id order, so member order stays stable from one call to the
            // next.
            foreach (AtherInstanceModel instance in fetched.OrderBy(i => i.Id))
            {
                // Without probing, usage stays null for every member and the planner works from
                // allocations alone.
                IReadOnlyDictionary<string, PoolItemUse>? usage = probeCores ? await UsageAsync(instance, ct) : null;
                // A core with no allocation row gets an empty allocation.
                members.Add(new PoolMember(instance.Id!.Value, instance.Name,
                    allocations.GetValueOrDefault(instance.Id.Value) ?? new Dictionary<string, int>(), usage));
            }
            IReadOnlyDictionary<string, int> quantities = LicenseItems.Parse(row.Pool.QUANTITIES)
                ?? new Dictionary<string, int>();
            // Headroom is passed as parsed, so it may be null when the pool has none.
            return (LicensePoolPlanner.Plan(quantities, LicenseItems.Parse(row.Pool.HEADROOM), members), members);
        }

        /// <summary>The state of each pool of a configuration, for the monitor. Probes the cores
        /// when asked to.</summary>
        public async Task<List<LicensePoolStatus>> StatusAsync(long configurationId, bool probeCores,
            CancellationToken ct = default)
        {
            long profileId = await ProfileOfConfigurationAsync(_context, configurationId, ct);
            // A pool is marked running only when the profile is active and its active
            // configuration is this one.
            bool running = await _context.LicenseProfile.AsNoTracking()
                .AnyAsync(p => p.Id == profileId && p.IsActive && p.ActiveConfigurationId == configurationId, ct);
            Dictionary<long, IReadOnlyDictionary<string, int>> allocations = await AllocationsAsync(_context, profileId, ct);
            List<LicensePoolStatus> result = new();
            List<PoolRow> rows = await PoolsOfProfileAsync(_context, profileId, ct);
            // PoolsOfProfileAsync returns the pools of every configuration of the profile, so only
            // this configuration's pools are reported.
            foreach (PoolRow row in rows.Where(r => r.Cluster.AudioNetworkConfigurationModelId == configurationId))
            {
                (PoolPlan plan, var members) = await PlanAsync(row, allocations, probeCores, ct);
                result.Add(new LicensePoolStatus(
                    row.Cluster.Id!.Value,
                    row.Cluster.Name,
                    configurationId,
                    running,
                    LicenseItems.Parse(row.Pool.QUANTITIES) ?? new Dictionary<string, int>(),
                    LicenseItems.Parse(row.Pool.HEADROOM) ?? new Dictionary<string, int>(),
                    plan.Items,
                    members.Select(m => new LicensePoolMemberStatus(m.InstanceId, m.Name, m.Usage != null, m.Allocated, m.Usage)).ToList()));
            }
            return result;
        }

        /// <summary>The pool a cluster draws on, or null when it is unpooled.</summary>
        public async Task<LicensePoolModel?> PoolOfClusterAsync(long clusterId, CancellationToken ct = default) =>
            await _context.LicensePool.AsNoTracking().FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, ct);

        /// <summary>Whether a new core joining a cluster could still be licensed, and the reason when
        /// it cannot.</summary>
        public async Task<ReserveOutcome> TryReserveNewCoreAsync(long clusterId, IReadOnlyDictionary<string, int> template,
            CancellationToken ct = default)
        {
            // Reads untracked, because this check only predicts and writes nothing.
            IntrameshClusterModel cluster = await _context.IntrameshCluster.AsNoTracking().Include(c => c.Members!)
                .FirstOrDefaultAsync(c => c.Id == clusterId, ct)
                ?? throw new LicensePoolException("Intramesh cluster not found.");
            LicensePoolModel? pool = await PoolOfClusterAsync(clusterId, ct);
            // An unpooled cluster always gets a refusal on intramesh_cores, carrying the member
            // count plus one and zero. Two members give 3 and 0.
            if (pool == null)
                return new ReserveOutcome(false, "intramesh_cores", (cluster.Members?.Count ?? 0) + 1, 0);
            long configurationId = cluster.AudioNetworkConfigurationModelId;
            long profileId = await ProfileOfConfigurationAsync(_context, configurationId, ct);
            PoolRow row = new(pool, cluster, cluster.Members?.Select(m => m.AtherInstanceModelId).ToList() ?? new List<long>());
            (PoolPlan plan, var members) = await PlanAsync(row, await AllocationsAsync(_context, profileId, ct), true, ct);
            return LicensePoolPlanner.TryReserve(LicenseItems.Parse(pool.QUANTITIES)
                    ?? new Dictionary<string, int>(), plan, members.Count, template);
        }


        /// <summary>Re-shares the active profile across its pools with what is left over: hands cores
        /// more where a pool has headroom, takes it back where one needs it, then pushes the
        /// allocations that moved to the cores they moved on. No-op without an active profile and pools.</summary>
        public async Task<LicensePoolRebalanceOutcome> RebalanceAsync(CancellationToken ct = default)
        {
            // Uses the first active profile found.
            LicenseProfileModel? profile = await _context.LicenseProfile.FirstOrDefaultAsync(p => p.IsActive, ct);
            MasterLicenseModel? master = await LicenseProfileService.GlobalMasterAsync(_context, ct);
            // Nothing happens without an active configuration or a master licence, and conditions
            // are left as they are.
            if (profile?.ActiveConfigurationId == null || master == null) return LicensePoolRebalanceOutcome.None;
            long configurationId = profile.ActiveConfigurationId.Value;
            List<PoolRow> rows = (await PoolsOfProfileAsync(_context, profile.Id!.Value, ct))
                .Where(r => r.Cluster.AudioNetworkConfigurationModelId == configurationId).ToList();
            // With no pools in the active configuration, all pool conditions are cleared, because
            // the exception set is empty.
            if (rows.Count == 0)
            {
                if (_monitor != null) await _monitor.ClearAdminConditionsExcept(ConditionPrefix, new HashSet<string>(), ct);
                return LicensePoolRebalanceOutcome.None;
            }
            // The untracked copy feeds the planner. The tracked rows below are the ones edited and
            // saved.
            Dictionary<long, IReadOnlyDictionary<string, int>> allocations = await AllocationsAsync(_context, profile.Id.Value, ct);
            List<LicenseProfileAllocationModel> allocationRows = await _context.LicenseProfileAllocation
                .Where(a => a.LicenseProfileModelId == profile.Id).ToListAsync(ct);
            HashSet<long> shrinking = new();
            HashSet<long> growing = new();
            HashSet<string> raised = new();
            foreach (PoolRow row in rows)
            {
                var (plan, members) = await PlanAsync(row, allocations, true, ct);
                // Members the plan marks as shrinking are pushed first. Every other changed member
                // counts as growing.
                HashSet<long> overrun = plan.Shrinking(members).ToHashSet();
                foreach (long instanceId in plan.Changed(members))
                {
                    IReadOnlyDictionary<string, int> targets = plan.Targets[instanceId];
                    LicenseProfileAllocationModel? allocationRow = allocationRows.FirstOrDefault(a => a.AtherInstanceModelId == instanceId);
                    // Targets pass through CleanAllocation before being serialised. A core without
                    // an allocation row gets a new one under this profile.
                    string stored = LicenseItems.Serialize(LicenseItems.CleanAllocation(targets));
                    if (allocationRow == null)
                        _context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                        {
                            Id = null,
                            LicenseProfileModelId = profile.Id.Value,
                            AtherInstanceModelId = instanceId,
                            QUANTITIES = stored
                        });
                    else
                        allocationRow.QUANTITIES = stored;
                    (overrun.Contains(instanceId) ? shrinking : growing).Add(instanceId);
                }
                // Conditions are raised for every pool in turn, and their ids are collected in
                // raised.
                await ReportAsync(row.Cluster, plan, raised, ct);
            }
            // Clears every pool condition whose id was not raised in this pass, including those of
            // pools now at Ok.
            if (_monitor != null) await _monitor.ClearAdminConditionsExcept(ConditionPrefix, raised, ct);
            // When no allocation changed, nothing is saved or pushed, but the conditions above
            // have still been refreshed.
            if (shrinking.Count == 0 && growing.Count == 0)
                return new LicensePoolRebalanceOutcome(rows.Count, 0, LicensePushOutcome.Empty);
            profile.UpdatedAt = DateTimeOffset.UtcNow;
            // Allocations are saved before assignments are rebuilt from the master, so the rebuild
            // sees the new targets.
            await _context.SaveChangesAsync(ct);
            await LicenseProfileService.RebuildAssignmentsAsync(_context, master, ct);
            // Cores giving licences back are pushed before cores receiving more. The counts of
            // both pushes are summed field by field.
            LicensePushOutcome first = await PushAsync(master, shrinking, ct);
            LicensePushOutcome second = await PushAsync(master, growing, ct);
            LicensePushOutcome applied = new(
                first.Attempted + second.Attempted, first.Delivered + second.Delivered,
                first.Failed + second.Failed, first.Skipped + second.Skipped, first.Total + second.Total);
            _logger.LogInformation("Licence pools re-shared: {Shrunk} core(s) gave licences back, {Grown} got more ({Delivered}/{Total} pushed).",
                shrinking.Count, growing.Count, applied.Delivered, applied.Total);
            return new LicensePoolRebalanceOutcome(rows.Count, shrinking.Count + growing.Count, applied);
        }

        async Task<LicensePushOutcome> PushAsync(MasterLicenseModel master, IReadOnlySet<long> instances, CancellationToken ct)
        {
            // An empty set returns at once without querying assignments.
            if (instances.Count == 0) return LicensePushOutcome.Empty;
            // Only assignments from this master that are bound to one of the given cores are
            // pushed.
            List<AssignedLicenseModel> scoped = await _context.AssignedLicense
                .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null
                    && instances.Contains(a.AtherInstanceModelId.Value)).ToListAsync(ct);
            return await _allocation.PushAssignmentsAsync(master, scoped, ct: ct);
        }

        async Task ReportAsync(IntrameshClusterModel cluster, PoolPlan plan, HashSet<string> raised, CancellationToken ct)
        {
            if (_monitor == null) return;
            // Items at Ok raise nothing. Exhausted raises an alarm, and any other pressure raises
            // a warning.
            foreach (PoolItemStatus status in plan.Items.Where(s => s.Pressure != PoolPressure.Ok))
            {
                string id = ConditionId(cluster.Id!.Value, status.Item);
                // Recording the id keeps the closing ClearAdminConditionsExcept call in
                // RebalanceAsync from clearing it.
                raised.Add(id);
                string label = LicenseItems.Label(status.Item);
                (string detail, SystemEventSeverity severity) = status.Pressure == PoolPressure.Exhausted
                    ? ($"Licence pool \"{cluster.Name}\" has run out of " + label, SystemEventSeverity.Alarm)
                    : ($"Licence pool \"{cluster.Name}\" is running low on " + label, SystemEventSeverity.Warning);
                // For cores the message compares pool size with allocated plus shortfall. A pool
                // of 4 with 4 allocated and a shortfall of 1 reads "4 intramesh core licence(s)
                // for 5 core(s)".
                string message = status.Item == "intramesh_cores"
                    ? $"{status.Pool} intramesh core licence(s) for {status.Allocated + status.Shortfall} core(s). " +
                    "Add intramesh licences to the pool, or remove a core."
                    : $"{status.InUse} in use, {status.Allocated} allocated of {status.Pool} in the pool. " +
                    $"{status.Shortfall} more needed. New users or streams on its cores may be refused or watermarked until licences are added to the pool.";
                await _monitor.RaiseAdminCondition(id, severity, SystemEventCategory.License, detail, message, ct);
            }
        }

        /// <summary>
        /// Pairs a pool with its cluster and the instance ids of the cluster's member cores.
        /// </summary>
        sealed record PoolRow(LicensePoolModel Pool, IntrameshClusterModel Cluster, IReadOnlyList<long> Members);
    }
}
