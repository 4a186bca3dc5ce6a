using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.WebServer.Controllers;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Owns the licensing profiles: which allocations exist, which profile is
/// active, and what the cores are told and run when that changes.
/// </summary>
public sealed class LicenseProfileService(
    AppDbContext context,
    LicenseAllocationService allocation,
    AtherInstanceManager instances,
    WebsocketsService websockets,
    ILogger<LicenseProfileService> logger)
{
    /// <summary>
    /// The name of the profile created when an installation has none.
    /// </summary>
    public const string DefaultProfileName = "Default";

    /// <summary>
    /// Makes sure a licensing profile is active, and puts every configuration that
    /// belongs to no profile into it.
    ///
    /// An active profile is kept as it is. Otherwise the oldest profile is activated,
    /// and when there is none the Default profile is created. A new Default profile
    /// takes, for each known instance, the latest assignment of the installation's
    /// license as its allocation, and the default partition is marked as running the
    /// most recently applied configuration.
    /// </summary>
    public static async Task<LicenseProfileModel> EnsureDefaultAsync(AppDbContext context, CancellationToken ct = default)
    {
        var profile = await context.LicenseProfile.FirstOrDefaultAsync(p => p.IsActive, ct);

        if (profile is null)
        {
            profile = await context.LicenseProfile.OrderBy(p => p.Id).FirstOrDefaultAsync(ct);

            if (profile is null)
            {
                profile = new LicenseProfileModel { Id = null, Name = DefaultProfileName, IsActive = true, ActivatedAt = DateTimeOffset.UtcNow };
                context.LicenseProfile.Add(profile);
                // The profile is saved first so that profile.Id is set before the allocations
                // below reference it.
                await context.SaveChangesAsync(ct);

                var master = await GlobalMasterAsync(context, ct);
                if (master is not null)
                {
                    // Each instance keeps what its latest assignment of the license gave it.
                    var active = await context.AssignedLicense
                        .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
                        .ToListAsync(ct);
                    var known = await context.AtherInstance.Select(i => i.Id).ToListAsync(ct);
                    // Assignments of instances that no longer exist are skipped.
                    foreach (var group in active.Where(a => known.Contains(a.AtherInstanceModelId))
                        .GroupBy(a => a.AtherInstanceModelId!.Value))
                    {
                        // Only the newest assignment per instance counts. Older ones are ignored.
                        var assignment = group.OrderByDescending(x => x.CreatedAt).First();
                        context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                        {
                            Id = null,
                            LicenseProfileModelId = profile.Id!.Value,
                            AtherInstanceModelId = group.Key,
                            QUANTITIES = LicenseItems.Serialize(LicenseItems.Of(master, assignment)),
                        });
                    }
                }

                // The default partition runs whatever was applied last.
                var running = await context.AtherInstanceAudioNetworkConfiguration.Where(j => j.LastAppliedAt != null)
                    .Select(j => new { j.AudioNetworkConfigurationModelId, j.LastAppliedAt }).ToListAsync(ct);
                var defaultPartition = await Partitions.EnsureDefaultAsync(context, ct);
                defaultPartition.ActiveConfigurationId = running.OrderByDescending(j => j.LastAppliedAt)
                    .Select(j => (long?)j.AudioNetworkConfigurationModelId).FirstOrDefault();
                // When no configuration was ever applied, the default partition is left with no
                // active configuration and no activation time.
                defaultPartition.ActivatedAt = defaultPartition.ActiveConfigurationId is null ? null : DateTimeOffset.UtcNow;
            }
            else
                profile.IsActive = true;
        }

        // This runs on every call, even when a profile was already active. Any configuration
        // without a profile joins the active one.
        foreach (var configuration in await context.AudioNetworkConfiguration
            .Where(c => c.LicenseProfileModelId == null).ToListAsync(ct))
            configuration.LicenseProfileModelId = profile.Id;

        await context.SaveChangesAsync(ct);
        return profile;
    }

    /// <summary>
    /// The installation's license: the most recently updated one that is not bound to
    /// an instance.
    /// </summary>
    public static Task<MasterLicenseModel?> GlobalMasterAsync(AppDbContext context, CancellationToken ct = default)
        => context.MasterLicense.Where(m => m.AtherInstanceModelId == null).OrderByDescending(m => m.UpdatedAt).FirstOrDefaultAsync(ct);

    /// <summary>
    /// Whether event scheduling is licensed: there is a license, it has not expired,
    /// and it includes the option.
    /// </summary>
    public static async Task<bool> EventSchedulingLicensedAsync(AppDbContext context, CancellationToken ct = default)
    {
        var master = await GlobalMasterAsync(context, ct);
        // A license that expires exactly now counts as expired. One with no expiry never does.
        if (master is null || (master.DATE_TIME_OF_EXPIRY is { } expiry && expiry <= DateTimeOffset.UtcNow)) return false;
        return LicenseItems.Get(LicenseItems.Of(master), "event_scheduling") > 0;
    }

    /// <summary>
    /// Whether a configuration is one of the active configurations.
    /// </summary>
    public static Task<bool> IsActiveConfigurationAsync(AppDbContext context, long configurationId, CancellationToken ct = default)
        => ActiveConfigurations.IsActiveAsync(context, configurationId, ct);

    /// <summary>
    /// Rewrites every known instance's assignment of the license from its allocation in
    /// the active profile, adding the options that are not allocated per core: redundancy
    /// clusters for members of an active configuration's cluster, and transcription and
    /// event scheduling when the license has them.
    /// </summary>
    public static async Task RebuildAssignmentsAsync(AppDbContext context, MasterLicenseModel master, CancellationToken ct = default)
    {
        var profile = await EnsureDefaultAsync(context, ct);
        var allocations = await context.LicenseProfileAllocation
            .Where(a => a.LicenseProfileModelId == profile.Id)
            .ToDictionaryAsync(a => a.AtherInstanceModelId, a => a.QUANTITIES, ct);
        var known = await context.AtherInstance.Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(ct);
        var assignments = await context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
            .ToListAsync(ct);
        var clustered = await RedundancyClusterService.MembersOfActiveConfigurationAsync(context, ct);

        // These are flags, not counts. A license holding 5 of an option still gives each core 1.
        var transcription = LicenseItems.Get(LicenseItems.Of(master), "transcription") > 0 ? 1 : 0;
        var eventScheduling = LicenseItems.Get(LicenseItems.Of(master), "event_scheduling") > 0 ? 1 : 0;

        foreach (var instanceId in known)
        {
            // Copying the parsed allocation into a new dictionary leaves the parsed one untouched.
            // The three indexer entries below are set after the copy, so they always replace
            // whatever the allocation held for those keys. An allocation can never raise or lower
            // them. A core with no allocation row gets just these three items.
            var quantities = new Dictionary<string, int>(
                (IEnumerable<KeyValuePair<string, int>>)(LicenseItems.Parse(allocations.GetValueOrDefault(instanceId)) ?? new Dictionary<string, int>()))
            {
                ["redundancy_clusters"] = clustered.Contains(instanceId) ? 1 : 0,
                ["transcription"] = transcription,
                ["event_scheduling"] = eventScheduling,
            };
            var serialized = LicenseItems.Serialize(quantities);

            var assignment = assignments.FirstOrDefault(a => a.AtherInstanceModelId == instanceId);
            if (assignment is null)
                context.AssignedLicense.Add(new AssignedLicenseModel
                {
                    Id = null,
                    LICENSE_ID = master.LICENSE_ID ?? string.Empty,
                    NUMBER_OF_CONNECTIONS = 0,
                    ALLOWED_BROWSER_CONNECTIONS = 0,
                    QUANTITIES = serialized,
                    MasterLicenseModelId = master.Id!.Value,
                    AtherInstanceModelId = instanceId,
                });
            else
            {
                assignment.QUANTITIES = serialized;
                assignment.LICENSE_ID = master.LICENSE_ID ?? assignment.LICENSE_ID;
            }
        }

        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// The allocation a profile keeps for each core, per instance.
    /// </summary>
    public async Task<IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>>> AllocationsAsync(long profileId, CancellationToken ct = default)
    {
        var rows = await context.LicenseProfileAllocation.Where(a => a.LicenseProfileModelId == profileId).ToListAsync(ct);
        return rows.ToDictionary(r => r.AtherInstanceModelId, r => LicenseItems.Parse(r.QUANTITIES) ?? new Dictionary<string, int>());
    }

    /// <summary>
    /// Writes the allocations a request carries and, for the active profile, pushes
    /// the changed cores' assignments out.
    ///
    /// A request carries only the instances it touches; the others keep what they had.
    /// The profile's combined total is checked against the license, and a request that
    /// exceeds it is refused as a whole.
    /// </summary>
    public async Task<LicensePushOutcome> SaveAllocationsAsync(
        long profileId,
        IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> changes,
        CancellationToken ct = default)
    {
        var profile = await context.LicenseProfile.FindAsync([profileId], ct)
            ?? throw new LicenseProfileException("Licensing profile not found.");
        var master = await GlobalMasterAsync(context, ct)
            ?? throw new LicenseProfileException("There is no license to allocate from.");

        // An allocation can only be made to a core that is known.
        var known = await context.AtherInstance.Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(ct);
        // Every id is checked before anything is written, so one unknown core refuses the whole
        // request.
        var unknown = changes.Keys.Where(k => !known.Contains(k)).ToList();
        if (unknown.Count > 0)
            throw new LicenseProfileException($"Unknown Ather instance(s): {string.Join(", ", unknown)}.");

        var current = (await AllocationsAsync(profileId, ct)).ToDictionary(kv => kv.Key, kv => kv.Value);

        // A core in an intramesh pool gets its share of the pooled items from the pool,
        // so a request may not change those items for it.
        var managed = await LicensePoolService.ManagedItemsAsync(context, profileId, ct);
        foreach (var (instanceId, quantities) in changes)
        {
            if (!managed.TryGetValue(instanceId, out var items)) continue;

            var before = current.GetValueOrDefault(instanceId) ?? new Dictionary<string, int>();
            // The pooled items must match what is stored now. Sending the current pooled figure
            // unchanged passes.
            var wrongly = items.Where(k => LicenseItems.Get(quantities, k) != LicenseItems.Get(before, k)).ToList();
            if (wrongly.Count > 0)
                throw new LicenseProfileException(
                    $"This core is in an intramesh licence pool, which shares out its {string.Join(", ", wrongly.Select(LicenseItems.Label))} automatically. Change the pool instead.");
        }

        // The whole batch is applied before the total is checked, so a share can move
        // from one core to another in one request.
        foreach (var dto in changes)
            current[dto.Key] = LicenseItems.CleanAllocation(dto.Value);
        // Every core's figures are checked together, the untouched ones included. For example, a
        // license item of 8 is split as core A 5 and core B 3. A request that moves 2 from A to B
        // ends at A 3 and B 5, which totals 8 and passes. Checking each entry on its own could see
        // A 5 with B 5, which totals 10, and refuse it. Nothing is written until the check passes,
        // because current is a copy built from the stored rows.
        var committed = LicensePoolService.Committed(current, await LicensePoolService.PoolSizesAsync(context, profileId, ct));

        var over = LicenseItems.Over(LicenseItems.Of(master), committed);
        if (over.Count > 0)
            throw new LicenseProfileException($"The allocation exceeds the license: {LicenseItems.Describe(over)}.");

        var rows = await context.LicenseProfileAllocation.Where(a => a.LicenseProfileModelId == profileId).ToListAsync(ct);
        foreach (var (instanceId, quantities) in changes)
        {
            // CleanAllocation is applied again, so the stored figures are the ones that were
            // checked.
            var serialized = LicenseItems.Serialize(LicenseItems.CleanAllocation(quantities));
            var row = rows.FirstOrDefault(r => r.AtherInstanceModelId == instanceId);
            if (row is null)
                context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                {
                    Id = null,
                    LicenseProfileModelId = profileId, AtherInstanceModelId = instanceId, QUANTITIES = serialized,
                });
            else
                row.QUANTITIES = serialized;
        }

        profile.UpdatedAt = DateTimeOffset.UtcNow;
        // The allocations are saved before anything is pushed. A failed push does not undo them.
        await context.SaveChangesAsync(ct);

        // Edits to a profile that is not in use leave what is running alone.
        if (!profile.IsActive) return LicensePushOutcome.Empty;

        await RebuildAssignmentsAsync(context, master, ct);

        // The rebuild rewrote every core, but only the cores named in the request are pushed.
        var assignments = await context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null
                        && changes.Keys.Contains(a.AtherInstanceModelId!.Value))
            .ToListAsync(ct);
        return await allocation.PushAssignmentsAsync(master, assignments, ct: ct);
    }

    // --- profiles and their configurations ---

    /// <summary>
    /// Creates a profile, optionally as a copy of another one with its allocations and
    /// configurations.
    /// </summary>
    public async Task<LicenseProfileModel> CreateAsync(string name, long? copyFromId, CancellationToken ct = default)
    {
        name = name.Trim();
        if (name.Length == 0) throw new LicenseProfileException("A profile needs a name.");
        if (await context.LicenseProfile.AnyAsync(p => p.Name == name, ct))
            throw new LicenseProfileException($"A profile named \"{name}\" already exists.", conflict: true);

        // The new profile row is saved inside this transaction. If anything later throws, such as
        // a missing source profile or a failed copy, disposal without a commit rolls the new
        // profile back too.
        await using var transaction = await context.Database.BeginTransactionAsync(ct);
        var profile = new LicenseProfileModel { Id = null, Name = name };
        context.LicenseProfile.Add(profile);
        // Saving here assigns profile.Id, which the copied allocations and configurations need.
        await context.SaveChangesAsync(ct);

        if (copyFromId is { } sourceId)
        {
            if (!await context.LicenseProfile.AnyAsync(p => p.Id == sourceId, ct))
                throw new LicenseProfileException("The profile to copy was not found.");

            // The allocations are plain data and copy directly.
            var allocations = await context.LicenseProfileAllocation.AsNoTracking()
                .Where(a => a.LicenseProfileModelId == sourceId).ToListAsync(ct);
            foreach (var allocation in allocations)
                context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                {
                    Id = null,
                    LicenseProfileModelId = profile.Id!.Value,
                    AtherInstanceModelId = allocation.AtherInstanceModelId,
                    QUANTITIES = allocation.QUANTITIES,
                });
            await context.SaveChangesAsync(ct);

            // The configurations go through the configuration controller's own copy.
            var configurations = await context.AudioNetworkConfiguration.AsNoTracking()
                .Where(c => c.LicenseProfileModelId == sourceId).ToListAsync(ct);
            // Each copy keeps its source's name inside the new profile.
            foreach (var configuration in configurations)
                await AudioNetworkConfigurationController.CopyConfigurationAsync(
                    context, configuration, configuration.Name, profile.Id);
        }

        await transaction.CommitAsync(ct);
        return profile;
    }

    /// <summary>
    /// Renames a profile.
    /// </summary>
    public async Task RenameAsync(long profileId, string name, CancellationToken ct = default)
    {
        name = name.Trim();
        if (name.Length == 0) throw new LicenseProfileException("A profile needs a name.");

        var profile = await context.LicenseProfile.FindAsync([profileId], ct)
            ?? throw new LicenseProfileException("Licensing profile not found.");
        // The profile itself is excluded, so renaming it to its current name is allowed.
        if (await context.LicenseProfile.AnyAsync(p => p.Id != profileId && p.Name == name, ct))
            throw new LicenseProfileException($"A profile named \"{name}\" already exists.", conflict: true);

        profile.Name = name;
        profile.UpdatedAt = DateTimeOffset.UtcNow;
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Deletes a profile that is not active, with its configurations.
    /// </summary>
    /// <exception cref="LicenseProfileException">
    /// The profile was not found, or it is the active profile.
    /// </exception>
    public async Task DeleteAsync(long profileId, CancellationToken ct = default)
    {
        var profile = await context.LicenseProfile.FindAsync([profileId], ct)
            ?? throw new LicenseProfileException("Licensing profile not found.");
        if (profile.IsActive)
            throw new LicenseProfileException("The active profile cannot be deleted. Activate another profile first.", conflict: true);

        await using var transaction = await context.Database.BeginTransactionAsync(ct);

        // The panel users and the configuration-wide panel roles of the profile's
        // configurations go first.
        var configurationIds = await context.AudioNetworkConfiguration.Where(c => c.LicenseProfileModelId == profileId && c.Id != null)
            .Select(c => c.Id!.Value).ToListAsync(ct);
        context.ConfigurationPanelUser.RemoveRange(
            context.ConfigurationPanelUser.Where(u => configurationIds.Contains(u.AudioNetworkConfigurationModelId)));
        context.WebPanelRole.RemoveRange(context.WebPanelRole.Where(r =>
            configurationIds.Contains(r.AudioNetworkConfigurationModelId) && r.AtherInstanceAudioNetworkConfigurationModelId == null));

        context.AudioNetworkConfiguration.RemoveRange(
            context.AudioNetworkConfiguration.Where(c => c.LicenseProfileModelId == profileId));
        // The configurations are removed in their own save before the profile row. Both saves sit
        // in one transaction, so a failure in the second rolls back the first.
        await context.SaveChangesAsync(ct);
        context.LicenseProfile.Remove(profile);
        await context.SaveChangesAsync(ct);

        await transaction.CommitAsync(ct);
    }


    // --- what the installation is running ---

    /// <summary>
    /// What every known core is running.
    ///
    /// The running configuration is found by the configuration version the core
    /// reports, matched against the version last applied to it.
    /// </summary>
    public async Task<IReadOnlyList<CoreRunState>> RunStatesAsync(CancellationToken ct = default)
    {
        var instances = await context.AtherInstance.AsNoTracking().Where(i => i.Id != null).ToListAsync(ct);
        var junctions = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AudioNetworkConfiguration).ToListAsync(ct);

        var states = new List<CoreRunState>();
        foreach (var instance in instances)
            states.Add(await RunStateAsync(instance, junctions, ct));
        return states;
    }

    private async Task<CoreRunState> RunStateAsync(
        AtherInstanceModel instance,
        IReadOnlyList<AtherInstanceAudioNetworkConfigurationModel> junctions,
        CancellationToken ct)
    {
        var id = instance.Id!.Value;
        var client = instances.GetClient(id);
        // Such a core is reported offline and not in a failover group.
        if (client is null || !client.IsAlive || !instances.IsOperable(id))
            return new CoreRunState(id, instance.Name, Online: false, InFailoverGroup: false, null, null);

        // A core whose failover role is anything but alone is in a failover group.
        var inFailover = false;
        try
        {
            var failover = await client.Intermesh.GetFailoverStatus(ct);
            // An empty role is treated like ALONE. The comparison ignores case.
            inFailover = !string.IsNullOrEmpty(failover.Role) && !string.Equals(failover.Role, "ALONE", StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // An older core may not answer this; it is then treated as alone.
            logger.LogDebug(ex, "Instance {Id} did not report a failover role; treating it as alone.", id);
        }

        long version;
        try
        {
            var status = await client.GetFullConfiguration(ct);
            version = status.ConfigurationVersion;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Could not read the running configuration of instance {Id}.", id);
            // The core is reported offline, but it keeps the failover flag already read.
            return new CoreRunState(id, instance.Name, Online: false, InFailoverGroup: inFailover, null, null);
        }

        // Version 0 means the core is running nothing.
        var running = version == 0
            ? null
            : junctions.FirstOrDefault(j => j.AtherInstanceModelId == id && j.LastAppliedConfigurationVersion == version);

        // RunningConfigurationId is null both for version 0 and for a version that matches no
        // junction recorded for this core. ShouldClear therefore never stops a core whose running
        // configuration cannot be matched.
        return new CoreRunState(
            id,
            instance.Name,
            Online: true,
            InFailoverGroup: inFailover,
            RunningConfigurationId: running?.AudioNetworkConfigurationModelId,
            RunningConfigurationName: running?.AudioNetworkConfiguration?.Name);
    }

    /// <summary>
    /// Restores what the active configuration says when a core reconnects: it is sent
    /// the configuration it is a member of, or told to stop one it should not run.
    /// </summary>
    public async Task ReconcileInstanceAsync(long instanceId, CancellationToken ct = default)
    {
        var instance = await context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == instanceId, ct);
        if (instance is null) return;

        var plan = await ReconcilePlanAsync(instanceId, ct);

        // More than one enabled partition with an active configuration for this core is
        // reported; the plan keeps the most recently activated one.
        if (plan.Conflicting.Count > 1)
            logger.LogWarning(
                "Instance {Name} is in more than one enabled partition with an active configuration ({Partitions}); " +
                "it runs the most recently activated one.", instance.Name, string.Join(", ", plan.Conflicting));

        if (!plan.Forced) return;
        // Null here means no active configuration is due for this core.
        var configurationId = plan.ConfigurationId;
        var junctions = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AudioNetworkConfiguration)
            .Where(j => j.AtherInstanceModelId == instanceId).ToListAsync(ct);

        // A core in the redundancy cluster of an active configuration runs what its
        // failover group decides, so nothing is sent to it.
        var activeIds = await ActiveConfigurations.IdsAsync(context, ct);
        // This check comes before RunStateAsync, so a clustered core is not queried at all.
        var clusterName = await context.RedundancyCluster.AsNoTracking()
            .Where(c => activeIds.Contains(c.AudioNetworkConfigurationModelId)
                        && (c.ActiveInstanceId == instanceId || c.StandbyInstanceId == instanceId || c.WitnessInstanceId == instanceId))
            .Select(c => c.Name)
            .FirstOrDefaultAsync(ct);
        if (clusterName is not null)
        {
            logger.LogInformation(
                "Instance {Name} came back; it is in redundancy cluster {Cluster}, so its failover group decides what it runs and nothing was sent.",
                instance.Name, clusterName);
            return;
        }

        // Only an online core outside a failover group that runs something else is acted on.
        var state = await RunStateAsync(instance, junctions, ct);
        // This also returns when the configuration to restore is null and the core runs nothing or
        // something unmatched.
        if (!state.Online || state.InFailoverGroup || state.RunningConfigurationId == configurationId)
            return;

        // A configuration of one of the core's disabled partitions survives a reconnect, even when
        // another configuration is due.
        if (state.RunningConfigurationId is { } running && plan.Protected.Contains(running))
            return;

        var member = configurationId is null
            ? null
            : junctions.FirstOrDefault(j => j.AudioNetworkConfigurationModelId == configurationId);
        // Member is null either when no configuration is due, or when this core has no junction
        // for the due one. Either way, the core can only be stopped.
        if (member is null)
        {
            if (ShouldClear(state, configurationId)
                && await ClearCoreAsync(instanceId, ct))
                logger.LogInformation(
                    "Instance {Name} came back running \"{Running}\", which is not the active configuration; stopped it.",
                    instance.Name, state.RunningConfigurationName);
            return;
        }

        // A core whose part is over the license budget is not sent the configuration.
        var budget = await BudgetAsync(configurationId!.Value, ct);
        var refused = budget.FirstOrDefault(c => c.InstanceId == instanceId && c.Over);
        if (refused is not null)
        {
            logger.LogWarning(
                "Instance {Name} came back without the active configuration, but its part is over the " +
                "license budget, so it was not sent.", instance.Name);
            return;
        }

        // LoadConfiguration is given the junction id, not the configuration id.
        var outcome = await AudioEngineGrpcClient.LoadConfiguration(context, member.Id!.Value, websockets);
        logger.LogInformation(
            "Instance {Name} came back without the active configuration \"{Configuration}\"; sent it ({Outcome}).",
            instance.Name, member.AudioNetworkConfiguration?.Name, outcome);
    }

    /// <summary>
    /// What should be running on a core that has just reconnected.
    ///
    /// Configurations of the core's disabled partitions are protected: a reconnect does
    /// not replace them. Of the active configurations of its enabled partitions that the
    /// core is a member of, the most recently activated one is chosen.
    /// </summary>
    public async Task<ReconcilePlan> ReconcilePlanAsync(long instanceId, CancellationToken ct = default)
    {
        var memberships = await Partitions.EffectiveMembershipsAsync(context, instanceId, ct);
        var enabled = memberships.Where(m => m.Item2).Select(m => m.Item1).ToHashSet();
        var disabled = memberships.Where(m => !m.Item2).Select(m => m.Item1).ToList();

        var protectedIds = await context.AudioNetworkConfiguration.AsNoTracking()
            .Where(c => disabled.Contains(c.PartitionId) && c.Id != null)
            .Select(c => c.Id!.Value).ToHashSetAsync(ct);

        // Protected ids are returned even when nothing is forced. A core with no enabled partition
        // is neither sent nor stopped anything.
        if (enabled.Count == 0) return new ReconcilePlan(false, null, protectedIds, []);

        var active = await ActiveConfigurations.ByPartitionAsync(context, ct);
        active = active.Where(a => a.PartitionEnabled && enabled.Contains(a.PartitionId)).ToList();
        if (active.Count == 0) return new ReconcilePlan(false, null, protectedIds, []);

        var ids = active.Select(a => a.ConfigurationId).ToList();

        // The active configurations this core is a member of.
        var memberOf = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.AtherInstanceModelId == instanceId && ids.Contains(j.AudioNetworkConfigurationModelId))
            .Select(j => j.AudioNetworkConfigurationModelId)
            .ToListAsync(ct);

        // These are newest first, so FirstOrDefault is the most recently activated. When the core
        // is a member of none of the active configurations, the plan is still forced with a null
        // ConfigurationId. The reconnect then stops whatever the core runs, unless that is
        // protected.
        var conflicting = active
            .Where(a => memberOf.Contains(a.ConfigurationId))
            .OrderByDescending(a => a.ActivatedAt)
            .ToList();

        return new ReconcilePlan(
            true,
            conflicting.FirstOrDefault()?.ConfigurationId,
            protectedIds,
            conflicting.Select(a => a.PartitionName).ToList());
    }

    /// <summary>
    /// Stops whatever a core is running by sending it an empty configuration with
    /// version 0.
    /// </summary>
    public async Task<bool> ClearCoreAsync(long instanceId, CancellationToken ct = default)
    {
        var client = instances.GetClient(instanceId);
        if (client is null || !client.IsAlive || !instances.IsOperable(instanceId)) return false;

        var request = new FullConfigurationRequest
        {
            ConfigurationName = string.Empty,
            ConfigurationVersion = 0,
            Persist = true,
        };
        try
        {
            // Cancellation is not caught and reaches the caller. Any other failure, or any answer
            // except Success, returns false.
            var response = await client.FullConfiguration(request);
            if (response != SystemActionStatus.Success)
            {
                logger.LogWarning("Instance {Id} answered {Status} when asked to stop its configuration.",
                    instanceId, response);
                return false;
            }
            logger.LogInformation("Stopped the running configuration on instance {Id}.", instanceId);
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Could not stop the running configuration on instance {Id}.", instanceId);
            return false;
        }
    }

    /// <summary>
    /// Whether a core should be told to stop what it is running: it is online, not in a
    /// failover group, and runs a configuration other than the one to keep.
    /// </summary>
    public static bool ShouldClear(CoreRunState state, long? keepConfigurationId)
        => state is { Online: true, InFailoverGroup: false, RunningConfigurationId: { } running }
           && running != keepConfigurationId;

    /// <summary>
    /// Makes a profile the active one.
    ///
    /// Its allocations are checked against the license first. Every core that runs
    /// something is stopped, the partitions' active configurations are cleared, and
    /// the profile's allocations are pushed to the cores.
    /// </summary>
    public async Task<ProfileActivationOutcome> ActivateProfileAsync(long profileId, CancellationToken ct = default)
    {
        var profile = await context.LicenseProfile.FindAsync([profileId], ct)
            ?? throw new LicenseProfileException("Licensing profile not found.");
        var master = await GlobalMasterAsync(context, ct)
            ?? throw new LicenseProfileException("There is no license to allocate from.");

        var capacity = LicenseItems.Of(master);
        var allocations = await AllocationsAsync(profileId, ct);
        // This check uses the plain sum of every core's allocation, with no pool sizes.
        var over = LicenseItems.Over(capacity, LicenseItems.Sum(allocations.Values));
        if (over.Count > 0)
            throw new LicenseProfileException(
                $"This profile allocates more than the license holds: {LicenseItems.Describe(over)}.", conflict: true);

        // Every core stops before the profile changes.
        var stopped = 0;
        var notStopped = new List<string>();
        // A core that cannot be stopped is only listed. Activation still goes ahead.
        foreach (var state in await RunStatesAsync(ct))
            if (ShouldClear(state, null))
                if (await ClearCoreAsync(state.InstanceId, ct)) stopped++;
                else notStopped.Add(state.Name);

        // Every other profile is cleared, so at most this one stays active.
        var otherActive = await context.LicenseProfile.Where(p => p.IsActive && p.Id != profileId).ToListAsync(ct);
        foreach (var other in otherActive)
            other.IsActive = false;

        profile.IsActive = true;
        // The partitions' active configurations belonged to the previous profile, so
        // none is active now.
        var licensedPartitions = await context.Partition.Where(p => p.ActiveConfigurationId != null).ToListAsync(ct);
        foreach (var licensedPartition in licensedPartitions)
        {
            licensedPartition.ActiveConfigurationId = null;
            licensedPartition.ActivatedAt = null;
        }
        profile.ActivatedAt = DateTimeOffset.UtcNow;

        await context.SaveChangesAsync(ct);
        // The registry reload runs after the save, once the partitions no longer hold an active
        // configuration.
        await GrpcAccessRegistry.ReloadAsync(context, ct);

        // RebuildAssignmentsAsync calls EnsureDefaultAsync, which now finds this profile active
        // and keeps it.
        await RebuildAssignmentsAsync(context, master, ct);

        var assignments = await context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
            .ToListAsync(ct);
        // Every known core's assignment is pushed here, not only the changed ones.
        var outcome = await allocation.PushAssignmentsAsync(master, assignments, ct: ct);

        logger.LogInformation(
            "Activated licensing profile {Profile}: stopped {Stopped} core(s), pushed its allocations to {Delivered} of {Total}.",
            profile.Name, stopped, outcome.Delivered, outcome.Total);
        return new ProfileActivationOutcome(stopped, notStopped, outcome);
    }

    /// <summary>
    /// Rebuilds every core's assignment from the active profile and pushes the ones
    /// that changed.
    /// </summary>
    public async Task<LicensePushOutcome> PushActiveAssignmentsAsync(CancellationToken ct = default)
    {
        var master = await GlobalMasterAsync(context, ct);
        if (master is null) return LicensePushOutcome.Empty;

        // This snapshot holds the serialized figures from before the rebuild. A core with no
        // earlier assignment reads as null and so always counts as changed.
        var before = (await context.AssignedLicense.AsNoTracking()
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null).ToListAsync(ct))
            .ToDictionary(a => a.AtherInstanceModelId!.Value, a => a.QUANTITIES);

        await RebuildAssignmentsAsync(context, master, ct);

        var after = await context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null).ToListAsync(ct);

        // Only assignments whose figures changed are delivered.
        var changed = after.Where(a => before.GetValueOrDefault(a.AtherInstanceModelId!.Value) != a.QUANTITIES).ToList();
        // The comparison is on the serialized strings.
        return changed.Count == 0 ? LicensePushOutcome.Empty : await allocation.PushAssignmentsAsync(master, changed, ct: ct);
    }

    /// <summary>
    /// Stops the cores of a configuration's enabled partition that are not members of
    /// the configuration, and returns the names of those that could not be stopped.
    ///
    /// A core running the active configuration of another partition, or a configuration
    /// of a disabled partition, is left alone.
    /// </summary>
    public async Task<IReadOnlyList<string>> ClearNonMembersAsync(long configurationId, CancellationToken ct = default)
    {
        var partition = await PartitionOfConfigurationAsync(configurationId, ct);
        var notStopped = new List<string>();
        // A missing or disabled partition stops no cores and returns an empty list.
        if (partition is null || !partition.IsEnabled) return notStopped;

        var members = await context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .Select(j => j.AtherInstanceModelId).ToListAsync(ct);
        var partitionInstances = (await Partitions.EffectiveInstancesOfAsync(context, partition.Id!.Value, ct)).ToHashSet();
        var otherActive = (await ActiveConfigurations.ByPartitionAsync(context, ct))
            .Where(a => a.PartitionId != partition.Id)
            .Select(a => a.ConfigurationId).ToHashSet();
        // The cast to long? gives both join keys the same type, which query syntax requires.
        var ofDisabledPartitions = (await (
                from c in context.AudioNetworkConfiguration.AsNoTracking()
                join p in context.Partition.AsNoTracking() on (long?)c.PartitionId equals p.Id
                where !p.IsEnabled && c.Id != null
                select c.Id!.Value)
            .ToListAsync(ct)).ToHashSet();

        foreach (var state in await RunStatesAsync(ct))
        {
            // A core is skipped if it is outside the partition or runs a configuration reserved
            // elsewhere. It is also skipped if it is a member, offline, in a failover group, or
            // runs nothing matched or the configuration itself.
            if (!partitionInstances.Contains(state.InstanceId)) continue;
            if (state.RunningConfigurationId is { } running
                && (otherActive.Contains(running) || ofDisabledPartitions.Contains(running))) continue;
            if (members.Contains(state.InstanceId) || !ShouldClear(state, configurationId)) continue;

            if (!await ClearCoreAsync(state.InstanceId, ct))
                notStopped.Add(state.Name);
        }
        return notStopped;
    }

    /// <summary>
    /// The partition a configuration belongs to, if any.
    /// </summary>
    public async Task<PartitionModel?> PartitionOfConfigurationAsync(long configurationId, CancellationToken ct = default)
    {
        // The cast to long? lets a missing configuration come back as null instead of 0, which
        // could be mistaken for a partition id.
        var partitionId = await context.AudioNetworkConfiguration
            .Where(c => c.Id == configurationId)
            .Select(c => (long?)c.PartitionId)
            .FirstOrDefaultAsync(ct);
        return partitionId is null
            ? null
            : await context.Partition.FirstOrDefaultAsync(p => p.Id == partitionId, ct);
    }

    /// <summary>
    /// Records a configuration as the active one of its partition, or of the default
    /// partition when its own is not found.
    /// </summary>
    public async Task MarkActiveConfigurationAsync(long configurationId, CancellationToken ct = default)
    {
        // Running EnsureDefaultAsync first gives a configuration without a profile the active
        // profile. Without it, the lookup below finds no profile and returns.
        await EnsureDefaultAsync(context, ct);

        var configuration = await context.AudioNetworkConfiguration.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configurationId, ct);
        if (configuration is null) return;

        var profile = await context.LicenseProfile.FirstOrDefaultAsync(p => p.Id == configuration.LicenseProfileModelId, ct);
        if (profile is null) return;

        // A configuration whose own partition row is missing is recorded on the default partition
        // instead.
        var partition = await context.Partition.FirstOrDefaultAsync(p => p.Id == configuration.PartitionId, ct)
            ?? await Partitions.EnsureDefaultAsync(context, ct);
        partition.ActiveConfigurationId = configurationId;
        partition.ActivatedAt = DateTimeOffset.UtcNow;
        profile.UpdatedAt = DateTimeOffset.UtcNow;

        await context.SaveChangesAsync(ct);
        await GrpcAccessRegistry.ReloadAsync(context, ct);
    }

    /// <summary>
    /// Why a configuration may not be applied, or null when it may.
    /// </summary>
    public async Task<string?> RefuseLoadReasonAsync(long configurationId, bool perCore, CancellationToken ct = default)
    {
        var configuration = await context.AudioNetworkConfiguration.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configurationId, ct);
        if (configuration is null) return null;

        var profile = await context.LicenseProfile.AsNoTracking()
            .FirstOrDefaultAsync(p => p.Id == configuration.LicenseProfileModelId, ct);
        if (profile is null) return null;
        if (!profile.IsActive)
            return $"\"{configuration.Name}\" belongs to the licensing profile \"{profile.Name}\", which is not active. " +
                   "Configurations of an inactive profile can be edited but not applied.";

        if (!perCore) return null;
        var partition = await context.Partition.AsNoTracking().FirstOrDefaultAsync(p => p.Id == configuration.PartitionId, ct);
        if (partition is not null && !partition.IsEnabled) return null;
        // When no partition row matches, partition is null here, so the load is refused. Only a
        // partition that exists and is disabled skips this check.
        if (partition?.ActiveConfigurationId != configurationId)
            return $"\"{configuration.Name}\" is not the active configuration of its partition. Activate it first; " +
                   "afterwards single cores can be applied.";

        return null;
    }

    /// <summary>
    /// What each core of a configuration uses, against what its profile allocates to it.
    /// </summary>
    public async Task<IReadOnlyList<LicenseBudgetCore>> BudgetAsync(long configurationId, CancellationToken ct = default)
    {
        var configuration = await context.AudioNetworkConfiguration.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configurationId, ct)
            ?? throw new LicenseProfileException("Configuration not found.");
        IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> allocations = configuration.LicenseProfileModelId is { } profileId
            ? await AllocationsAsync(profileId, ct)
            : new Dictionary<long, IReadOnlyDictionary<string, int>>();

        var junctions = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AtherInstance)
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null).ToListAsync(ct);

        // A standby core of one of the configuration's redundancy clusters is measured by
        // what the cluster's active core runs.
        var redundancyClusters = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // Only standby cores are redirected. Active and witness cores are measured by their own
        // junction.
        var activeInstanceOf = redundancyClusters.ToDictionary(c => c.StandbyInstanceId, c => c.ActiveInstanceId);

        var result = new List<LicenseBudgetCore>();
        foreach (var junction in junctions)
        {
            // If the cluster's active core has no junction in this configuration, the standby is
            // measured by its own part.
            var leg = activeInstanceOf.TryGetValue(junction.AtherInstanceModelId, out var activeInstance)
                ? junctions.FirstOrDefault(j => j.AtherInstanceModelId == activeInstance) ?? junction
                : junction;
            var used = await LicenseCapacityPreflight.RequiredAsync(context, leg.Id!.Value, ct);
            var allocated = allocations.GetValueOrDefault(junction.AtherInstanceModelId) ?? new Dictionary<string, int>();

            // An item appears only when it is used or allocated above 0. Items that are not per
            // core are never listed.
            var items = LicenseItems.PerCore
                .Where(k => LicenseItems.Get(used, k) > 0 || LicenseItems.Get(allocated, k) > 0)
                .Select(k => new LicenseBudgetItem(k, LicenseItems.Get(allocated, k), LicenseItems.Get(used, k)))
                .ToList();

            result.Add(new LicenseBudgetCore(
                junction.AtherInstanceModelId, junction.Id!.Value, junction.AtherInstance?.Name ?? string.Empty, items));
        }
        return result;
    }

    /// <summary>
    /// What should be running on one core, as decided at reconnect time.
    /// </summary>
    /// <param name="Forced">The reconnect must restore the active configuration.</param>
    /// <param name="ConfigurationId">Which one, when <see cref="Forced"/>; null means none.</param>
    /// <param name="Protected">
    /// Configurations of the core's disabled partitions, which a restore must not replace.
    /// </param>
    /// <param name="Conflicting">
    /// Every enabled partition that holds an active configuration the core is a member of.
    /// More than one of those is a contradiction the caller reports.
    /// </param>
    public sealed record ReconcilePlan(bool Forced, long? ConfigurationId, IReadOnlySet<long> Protected, IReadOnlyList<string> Conflicting);
}
