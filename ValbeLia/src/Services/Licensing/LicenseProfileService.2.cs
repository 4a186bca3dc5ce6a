/*
 * Stores licensing profiles: a profile owns per-core licence allocations and a set of
 * configurations, and one profile is marked active. Static helpers take any AppDbContext.
 * EnsureDefaultAsync guarantees an active profile, and RebuildAssignmentsAsync turns that
 * profile's allocations into AssignedLicense rows for the newest global master licence. Instance
 * methods use the injected context; they save allocations, switch profiles, check budgets and
 * reach cores through the instance manager, pushing rebuilt rows through the allocation service. A
 * core's run state comes from its failover role and the version of its running configuration,
 * matched against each junction's LastAppliedConfigurationVersion. Activation, reconciliation and
 * ClearNonMembersAsync all stop cores through ClearCoreAsync, which sends version 0, the value
 * RunStateAsync reads as "nothing running".
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.WebServer.Controllers;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Manages the licensing profiles (<see cref="LicenseProfileModel"/>). It tracks
/// which one is active, how the licence is allocated to each Ather core under a
/// profile and what every core is running. It also stops or reconciles cores
/// when that changes.
/// </summary>
public sealed class LicenseProfileService
{
    /// <summary>Name of the profile created when none exists.</summary>
    public const string DefaultProfileName = "Default";

    /// <summary>
    /// Used by every instance method. The static helpers take their own context instead, so they
    /// also work from callers that do not have this service.
    /// </summary>
    private readonly AppDbContext _context;
    /// <summary>
    /// Only used to push rebuilt AssignedLicense rows to cores, after a save to the active profile,
    /// an activation or a licence change.
    /// </summary>
    private readonly LicenseAllocationService _allocation;
    /// <summary>
    /// Gives the per-core client and says whether a core is operable; every call this class makes
    /// to a core goes through it.
    /// </summary>
    private readonly AtherInstanceManager _instances;
    /// <summary>
    /// Passed only to LoadConfiguration when a member core is sent the active configuration during
    /// reconciliation.
    /// </summary>
    private readonly WebsocketsService _websockets;
    private readonly ILogger<LicenseProfileService> _logger;

    public LicenseProfileService(
        AppDbContext context,
        LicenseAllocationService allocation,
        AtherInstanceManager instances,
        WebsocketsService websockets,
        ILogger<LicenseProfileService> logger)
    {
        _context = context;
        _allocation = allocation;
        _instances = instances;
        _websockets = websockets;
        _logger = logger;
    }

    /// <summary>
    /// Makes sure a profile is active and returns it. The active profile is used
    /// first, then the oldest profile, which is activated. When there is no profile
    /// at all, a default one is created. It is seeded from the installed licence's
    /// per-core assignments and the last applied configuration.
    /// </summary>
    /// <remarks>Configurations that belong to no profile are given to the returned profile.</remarks>
    public static async Task<LicenseProfileModel> EnsureDefaultAsync(AppDbContext context, CancellationToken ct = default)
    {
        // The active profile wins outright; the other branches run only when no profile carries
        // the active flag.
        var profile = await context.LicenseProfile.FirstOrDefaultAsync(p => p.IsActive, ct);
        if (profile is null)
        {
            // The oldest profile is the one with the lowest Id. Its allocations and
            // ActiveConfigurationId are kept as they are, and its new flag is stored by the save
            // at the end of the method.
            var existing = await context.LicenseProfile.OrderBy(p => p.Id).FirstOrDefaultAsync(ct);
            if (existing is not null)
            {
                existing.IsActive = true;
                profile = existing;
            }
            else
            {
                profile = new LicenseProfileModel { Name = DefaultProfileName, IsActive = true, ActivatedAt = DateTimeOffset.UtcNow };
                context.LicenseProfile.Add(profile);
                // Saved at once so the database assigns profile.Id, which the seeded allocation
                // rows below need.
                await context.SaveChangesAsync(ct);

                // Without a global master licence, the new profile starts with no allocations at
                // all.
                var master = await GlobalMasterAsync(context, ct);
                if (master is not null)
                {
                    var assigned = await context.AssignedLicense
                        .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
                        .ToListAsync(ct);
                    // Core ids that still exist; assignments that point at a removed core are
                    // dropped by the filter below.
                    var known = await context.AtherInstance.Select(i => i.Id).ToListAsync(ct);
                    // One allocation per core. When a core has several assigned rows, only the
                    // newest by CreatedAt is copied, so two rows created at different times yield
                    // the later one's quantities.
                    foreach (var group in assigned
                                 .Where(a => known.Contains(a.AtherInstanceModelId))
                                 .GroupBy(a => a.AtherInstanceModelId!.Value))
                    {
                        var row = group.OrderByDescending(x => x.CreatedAt).First();
                        context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                        {
                            LicenseProfileModelId = profile.Id!.Value,
                            AtherInstanceModelId = group.Key,
                            QUANTITIES = LicenseItems.Serialize(LicenseItems.Of(master, row)),
                        });
                    }
                }
                // The configuration applied most recently on any core becomes the active one. For
                // example, if A was applied to one core and later B to another, B is chosen; with
                // nothing ever applied it stays null.
                var applied = await context.AtherInstanceAudioNetworkConfiguration
                    .Where(j => j.LastAppliedAt != null)
                    .Select(j => new { j.AudioNetworkConfigurationModelId, j.LastAppliedAt })
                    .ToListAsync(ct);
                profile.ActiveConfigurationId = applied.OrderByDescending(j => j.LastAppliedAt).Select(j => (long?)j.AudioNetworkConfigurationModelId).FirstOrDefault();
            }
        }

        // Runs on every path, also when an active profile already existed, so configurations
        // without a profile are always moved into the returned (active) profile.
        foreach (var config in await context.AudioNetworkConfiguration.Where(c => c.LicenseProfileModelId == null).ToListAsync(ct))
            config.LicenseProfileModelId = profile.Id;
        // One save stores the activation flag of an existing profile, the adopted configurations
        // and, for a new profile, the seeded allocations and active configuration.
        await context.SaveChangesAsync(ct);
        return profile;
    }

    /// <summary>The one licence a node runs: the newest installed one that is
    /// not tied to a single core.</summary>
    public static Task<MasterLicenseModel?> GlobalMasterAsync(AppDbContext context, CancellationToken ct = default) =>
        context.MasterLicense.Where(m => m.AtherInstanceModelId == null)
            .OrderByDescending(m => m.UpdatedAt).FirstOrDefaultAsync(ct);

    /// <summary>
    /// True while the installed licence says the node may run event schedules.
    /// </summary>
    public static async Task<bool> EventSchedulingLicensedAsync(AppDbContext context, CancellationToken ct = default)
    {
        var master = await GlobalMasterAsync(context, ct);
        // No master means not licensed. A master with no expiry date never expires here; one whose
        // expiry equals the current instant already counts as expired.
        if (master is null || master.DATE_TIME_OF_EXPIRY is { } expiry && expiry <= DateTimeOffset.UtcNow)
            return false;

        // Any positive quantity of the item is enough; the number itself does not matter.
        return LicenseItems.Get(LicenseItems.Of(master), "event_scheduling") > 0;
    }

    // ------------------------------------------------- profile ↔ configuration

    /// <summary>True when the configuration is the one the active profile runs.</summary>
    public static async Task<bool> IsActiveConfigurationAsync(AppDbContext context, long configurationId, CancellationToken ct = default)
    {
        // profileId is null when the configuration does not exist or belongs to no profile.
        var profileId = await context.AudioNetworkConfiguration
            .Where(c => c.Id == configurationId).Select(c => c.LicenseProfileModelId).FirstOrDefaultAsync(ct);
        // All three must hold: the profile owns the configuration, it is the active profile, and
        // it points at this configuration.
        return await context.LicenseProfile.AnyAsync(p => p.Id == profileId && p.IsActive && p.ActiveConfigurationId == configurationId, ct);
    }

    /// <summary>
    /// Rebuilds the assigned licence of every known core from the active profile's
    /// allocations. Redundancy clusters come from the cluster membership. Transcription
    /// and event scheduling come from the installed licence. Run it after editing
    /// configurations and after editing the licence.
    /// </summary>
    public static async Task RebuildAssignmentsAsync(AppDbContext context, MasterLicenseModel master, CancellationToken ct = default)
    {
        // Called first so an active profile exists; this may create and save a default profile or
        // activate the oldest one.
        var profile = await EnsureDefaultAsync(context, ct);
        var allocations = await context.LicenseProfileAllocation
            .Where(a => a.LicenseProfileModelId == profile.Id)
            .ToDictionaryAsync(a => a.AtherInstanceModelId, a => a.QUANTITIES, ct);

        // Every existing core gets a row, including cores that have no allocation in the profile;
        // rows of cores that no longer exist are left untouched.
        var known = await context.AtherInstance.Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(ct);
        var existing = await context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
            .ToListAsync(ct);
        // Cores that belong to a redundancy cluster of the active configuration.
        var inCluster = await RedundancyClusterService.MembersOfActiveConfigurationAsync(context, ct);
        // These two flags are read from the master, not the allocation, and any positive quantity
        // is reduced to 1, so every core gets the same value.
        var transcription = LicenseItems.Get(LicenseItems.Of(master), "transcription") > 0 ? 1 : 0;
        var eventScheduling = LicenseItems.Get(LicenseItems.Of(master), "event_scheduling") > 0 ? 1 : 0;

        foreach (var instanceId in known)
        {
            // The parsed allocation, or an empty set when the core has none, is copied first and
            // the three keys are then overwritten. Example: an allocation of redundancy_clusters 4
            // for a core outside any cluster becomes 0; a core in a cluster gets 1 whatever was
            // allocated.
            var quantities = new Dictionary<string, int>(LicenseItems.Parse(allocations.GetValueOrDefault(instanceId))
                                                        ?? new Dictionary<string, int>())
            {
                ["redundancy_clusters"] = inCluster.Contains(instanceId) ? 1 : 0,
                ["transcription"] = transcription,
                ["event_scheduling"] = eventScheduling,
            };
            var text = LicenseItems.Serialize(quantities);

            var row = existing.FirstOrDefault(a => a.AtherInstanceModelId == instanceId);
            // An existing row keeps its LICENSE_ID when the master has none.
            if (row is not null)
            {
                row.QUANTITIES = text;
                row.LICENSE_ID = master.LICENSE_ID ?? row.LICENSE_ID;
            }
            else
            {
                // A new row takes an empty licence id when the master has none, and both
                // connection counts start at 0.
                context.AssignedLicense.Add(new AssignedLicenseModel
                {
                    LICENSE_ID = master.LICENSE_ID ?? string.Empty,
                    NUMBER_OF_CONNECTIONS = 0, ALLOWED_BROWSER_CONNECTIONS = 0, QUANTITIES = text,
                    MasterLicenseModelId = master.Id!.Value,
                    AtherInstanceModelId = instanceId,
                });
            }
        }
        // All rows are written in one save at the end.
        await context.SaveChangesAsync(ct);
    }

    // ------------------------------------------------------------ allocations

    /// <summary>Quantities every Ather core's part of one profile holds, per core.</summary>
    public async Task<IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>>> AllocationsAsync(long profileId, CancellationToken ct = default)
    {
        var rows = await _context.LicenseProfileAllocation.Where(a => a.LicenseProfileModelId == profileId).ToListAsync(ct);
        // A null or unreadable QUANTITIES becomes an empty set. Two rows for the same core in one
        // profile would make ToDictionary throw.
        return rows.ToDictionary(r => r.AtherInstanceModelId, r => (IReadOnlyDictionary<string, int>)(LicenseItems.Parse(r.QUANTITIES) ?? new Dictionary<string, int>()));
    }

    /// <summary>
    /// Stores new allocations for the given cores of a profile. When the profile is
    /// active, it also pushes the changed assignments and returns the outcome of that push.
    /// </summary>
    public async Task<LicensePushOutcome> SaveAllocationsAsync(long profileId, IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> changes, CancellationToken ct = default)
    {
        var profile = await _context.LicenseProfile.FindAsync([profileId], ct)
                      ?? throw new LicenseProfileException("Licensing profile not found.");
        var master = await GlobalMasterAsync(_context, ct)
                     ?? throw new LicenseProfileException("There is no license to allocate from.");

        // Every unknown core id is rejected before anything is checked or written, and all of them
        // are named in the message.
        var known = await _context.AtherInstance.Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(ct);
        var unknown = changes.Keys.Where(k => !known.Contains(k)).ToList();
        if (unknown.Count > 0)
            throw new LicenseProfileException("Unknown Ather instance(s): " + string.Join(", ", unknown) + ".");

        // A mutable copy of the whole profile, so the licence check below sees the stored values
        // of untouched cores merged with the new ones.
        var current = (await AllocationsAsync(profileId, ct)).ToDictionary(kv => kv.Key, kv => kv.Value);
        // Per core, the items an intramesh pool manages for it; cores outside any pool are skipped
        // by the loop.
        var members = await LicensePoolService.ManagedItemsAsync(_context, profileId, ct);
        foreach (var (instanceId, quantities) in changes)
        {
            if (!members.TryGetValue(instanceId, out var pool)) continue;

            var before = current.GetValueOrDefault(instanceId) ?? new Dictionary<string, int>();
            // Only a real change of a pooled item is refused. Example: the pool holds an item at 2
            // for this core; sending 2 again passes, sending 3 throws.
            var changed = pool.Where(k => LicenseItems.Get(quantities, k) != LicenseItems.Get(before, k)).ToList();
            if (changed.Count > 0)
                throw new LicenseProfileException(
                    "This core is in an intramesh licence pool, which shares out its " +
                    string.Join(", ", changed.Select(LicenseItems.Label)) +
                    " automatically. Change the pool instead.");
        }

        foreach (var (instanceId, quantities) in changes)
            current[instanceId] = LicenseItems.CleanAllocation(quantities);

        // The committed total is worked out from the merged allocations together with the pool
        // sizes, and over lists the items where it goes past the master's quantities.
        var poolSizes = await LicensePoolService.PoolSizesAsync(_context, profileId, ct);
        var committed = LicensePoolService.Committed(current, poolSizes);
        var over = LicenseItems.Over(LicenseItems.Of(master), committed);
        if (over.Count > 0)
            throw new LicenseProfileException("The allocation exceeds the license: " + LicenseItems.Describe(over) + ".");

        // Nothing is written until every check has passed. Cores in the request get their row
        // updated or created; other cores' rows are not touched.
        var rows = await _context.LicenseProfileAllocation.Where(a => a.LicenseProfileModelId == profileId).ToListAsync(ct);
        foreach (var (instanceId, quantities) in changes)
        {
            // Cleaned the same way as the value used for the licence check, so what is stored is
            // what was checked.
            var text = LicenseItems.Serialize(LicenseItems.CleanAllocation(quantities));
            var row = rows.FirstOrDefault(r => r.AtherInstanceModelId == instanceId);
            if (row is null)
                _context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel { LicenseProfileModelId = profileId, AtherInstanceModelId = instanceId, QUANTITIES = text });
            else
                row.QUANTITIES = text;
        }

        profile.UpdatedAt = DateTimeOffset.UtcNow;
        await _context.SaveChangesAsync(ct);

        // An inactive profile only stores its allocations; nothing is rebuilt or pushed, so the
        // outcome is empty.
        if (!profile.IsActive) return LicensePushOutcome.Empty; // runs nowhere

        // Rebuilds every core's assigned row, but only the rows of the cores in the request are
        // pushed.
        await RebuildAssignmentsAsync(_context, master, ct);
        var edited = await _context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null && changes.Keys.Contains(a.AtherInstanceModelId!.Value))
            .ToListAsync(ct);
        return await _allocation.PushAssignmentsAsync(master, edited, null, ct, null);
    }

    // ------------------------------------------------- profile entity maintenance

    /// <summary>Creates a profile, optionally copying the allocations and configurations of another one.</summary>
    public async Task<LicenseProfileModel> CreateAsync(string name, long? copyFromId, CancellationToken ct = default)
    {
        // The name is trimmed before both the empty check and the uniqueness check, so " A " and
        // "A" are the same name.
        name = name.Trim();
        if (name.Length == 0) throw new LicenseProfileException("A profile needs a name.");
        if (await _context.LicenseProfile.AnyAsync(p => p.Name == name, ct))
            throw new LicenseProfileException($"A profile named \"{name}\" already exists.", true);

        // One transaction covers the insert and the copies; if anything throws before the commit,
        // disposing the transaction rolls back the new profile as well.
        await using var transaction = await _context.Database.BeginTransactionAsync(ct);

        var profile = new LicenseProfileModel { Name = name };
        _context.LicenseProfile.Add(profile);
        // Saved inside the transaction so the new profile gets its Id for the copied rows.
        await _context.SaveChangesAsync(ct);

        if (copyFromId is { } sourceId)
        {
            // Checked after the insert; the exception leaves the transaction uncommitted, so the
            // new profile is rolled back with it.
            if (!await _context.LicenseProfile.AnyAsync(p => p.Id == sourceId, ct))
                throw new LicenseProfileException("The profile to copy was not found.");

            // The flags of the source are not copied: a copy is added, never switched to.
            var allocations = await _context.LicenseProfileAllocation.AsNoTracking()
                .Where(a => a.LicenseProfileModelId == sourceId).ToListAsync(ct);
            // Allocation rows are copied verbatim, core by core.
            foreach (var source in allocations)
                _context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                {
                    LicenseProfileModelId = profile.Id!.Value,
                    AtherInstanceModelId = source.AtherInstanceModelId,
                    QUANTITIES = source.QUANTITIES,
                });
            await _context.SaveChangesAsync(ct);

            // Read without tracking so the source entities are not tracked while their copies are
            // added; each one is copied under its own name into the new profile.
            var configurations = await _context.AudioNetworkConfiguration.AsNoTracking()
                .Where(c => c.LicenseProfileModelId == sourceId).ToListAsync(ct);
            foreach (var source in configurations)
                await AudioNetworkConfigurationController.CopyConfigurationAsync(_context, source, source.Name, profile.Id);
        }

        await transaction.CommitAsync(ct);
        return profile;
    }

    /// <summary>
    /// Trims the name, rejects an empty one and any name held by another profile. Renaming a
    /// profile to its current name is allowed because the profile itself is excluded from the
    /// check.
    /// </summary>
    public async Task RenameAsync(long profileId, string name, CancellationToken ct = default)
    {
        name = name.Trim();
        if (name.Length == 0) throw new LicenseProfileException("A profile needs a name.");

        var profile = await _context.LicenseProfile.FindAsync([profileId], ct)
                      ?? throw new LicenseProfileException("Licensing profile not found.");
        if (await _context.LicenseProfile.AnyAsync(p => p.Id != profileId && p.Name == name, ct))
            throw new LicenseProfileException($"A profile named \"{name}\" already exists.", true);

        profile.Name = name;
        profile.UpdatedAt = DateTimeOffset.UtcNow;
        await _context.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(long profileId, CancellationToken ct = default)
    {
        // Only an inactive profile may be deleted.
        var profile = await _context.LicenseProfile.FindAsync([profileId], ct)
                      ?? throw new LicenseProfileException("Licensing profile not found.");
        if (profile.IsActive)
            throw new LicenseProfileException("The active profile cannot be deleted. Activate another profile first.", true);

        await using var transaction = await _context.Database.BeginTransactionAsync(ct);

        // The profile's configurations are removed together with the web panel users linked to
        // them and their roles that are not tied to a core junction.
        var configurationIds = await _context.AudioNetworkConfiguration
            .Where(c => c.LicenseProfileModelId == profileId && c.Id != null).Select(c => c.Id!.Value).ToListAsync(ct);
        _context.WebPanelUser.RemoveRange(_context.WebPanelUser.Where(u => configurationIds.Contains(u.AudioNetworkConfigurationModelId)));
        _context.WebPanelRole.RemoveRange(_context.WebPanelRole.Where(r => configurationIds.Contains(r.AudioNetworkConfigurationModelId) && r.AtherInstanceAudioNetworkConfigurationModelId == null));
        _context.AudioNetworkConfiguration.RemoveRange(_context.AudioNetworkConfiguration.Where(c => c.LicenseProfileModelId == profileId));
        // The dependents are saved away before the profile is removed in a second save; both sit
        // in one transaction, so either everything goes or nothing does.
        await _context.SaveChangesAsync(ct);

        _context.LicenseProfile.Remove(profile);
        await _context.SaveChangesAsync(ct);

        await transaction.CommitAsync(ct);
    }

    /// <summary>
    /// What every Ather core the node knows of is doing right now.
    /// </summary>
    /// <remarks>
    /// One call to each core. An unreachable core is reported as offline.
    /// </remarks>
    public async Task<IReadOnlyList<CoreRunState>> RunStatesAsync(CancellationToken ct = default)
    {
        // All junctions are loaded once with their configuration and shared by every per-core
        // call. The cores are asked one after another, so the time adds up over every core.
        var instances = await _context.AtherInstance.AsNoTracking().Where(i => i.Id != null).ToListAsync(ct);
        var junctions = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AudioNetworkConfiguration)
            .ToListAsync(ct);

        var states = new List<CoreRunState>();
        foreach (var instance in instances)
            states.Add(await RunStateAsync(instance, junctions, ct));
        return states;
    }

    /// <summary>
    /// A core with no client, a dead client or one the manager does not consider operable is
    /// reported offline without being called. Otherwise its failover role is read, then its running
    /// configuration version. That version is matched to a junction of the same core to name the
    /// running configuration.
    /// </summary>
    private async Task<CoreRunState> RunStateAsync(
        AtherInstanceModel instance,
        IReadOnlyList<AtherInstanceAudioNetworkConfigurationModel> junctions,
        CancellationToken ct)
    {
        var id = instance.Id!.Value;
        var client = _instances.GetClient(id);
        if (client is null || !client.IsAlive || !_instances.IsOperable(id))
            return new CoreRunState(id, instance.Name, Online: false, InFailoverGroup: false, null, null);

        var inFailover = false;
        try
        {
            var failover = await client.Intermesh.GetFailoverStatus(ct);
            // An empty role or "ALONE" in any letter case means alone; any other role puts the
            // core in a failover group. When the role cannot be read, the core is also treated as
            // alone.
            inFailover = !string.IsNullOrEmpty(failover.Role)
                         && !string.Equals(failover.Role, "ALONE", StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogDebug(ex, "Instance {Id} did not report a failover role; treating it as alone.", id);
        }

        long version;
        try
        {
            // Failing to read the running configuration makes the core count as offline, though
            // the failover flag already read is kept.
            var running = await client.GetFullConfiguration(ct);
            version = running.ConfigurationVersion;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Could not read the running configuration of instance {Id}.", id);
            return new CoreRunState(id, instance.Name, Online: false, InFailoverGroup: inFailover, null, null);
        }

        // Version 0 is what ClearCoreAsync sends, so a stopped core runs nothing. A version that
        // no junction of this core has applied also leaves the running configuration unknown while
        // the core still counts as online.
        var junction = version == 0
            ? null
            : junctions.FirstOrDefault(j => j.AtherInstanceModelId == id && j.LastAppliedConfigurationVersion == version);
        return new CoreRunState(id, instance.Name, Online: true, InFailoverGroup: inFailover,
                                junction?.AudioNetworkConfigurationModelId,
                                junction?.AudioNetworkConfiguration?.Name);
    }

    // ------------------------------------------------------- core ⇌ profile step

    /// <summary>
    /// Brings one Ather core back in line with the active configuration. Called when a
    /// core is added or comes back online.
    /// </summary>
    /// <remarks>
    /// A core that is not a member of the active configuration but runs another one
    /// is stopped. A member core is sent its part, unless that part is over its
    /// licence budget.
    /// </remarks>
    public async Task ReconcileInstanceAsync(long instanceId, CancellationToken ct = default)
    {
        var active = await _context.LicenseProfile.AsNoTracking()
            .Where(p => p.IsActive).FirstOrDefaultAsync(ct);
        // Nothing to reconcile when no profile is active or the active profile has no active
        // configuration.
        if (active?.ActiveConfigurationId is not { } configurationId) return;

        var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == instanceId, ct);
        if (instance is null) return;

        // Only this core's junctions are needed, since RunStateAsync matches by core id anyway.
        var junctions = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AudioNetworkConfiguration)
            .Where(j => j.AtherInstanceModelId == instanceId)
            .ToListAsync(ct);
        var state = await RunStateAsync(instance, junctions, ct);
        // Done when the core is online, alone and already runs the active configuration. A core in
        // a failover group always goes on to the steps below.
        if (state.Online && !state.InFailoverGroup && state.RunningConfigurationId == configurationId) return;

        // Membership means a junction that links this core to the active configuration.
        var member = junctions.FirstOrDefault(j => j.AudioNetworkConfigurationModelId == configurationId);
        if (member is null)
        {
            // A non-member is stopped only if ShouldClear holds: online, alone and running some
            // configuration other than the active one. An offline core, a core in a failover group
            // or one running nothing is left as it is.
            if (ShouldClear(state, configurationId) && await ClearCoreAsync(instanceId, ct))
                _logger.LogInformation(
                    "Instance {Name} came back running \"{Running}\", which is not the active configuration; stopped it.",
                    instance.Name, state.RunningConfigurationName);
            return;
        }

        // The budget covers every core of the configuration; only this core's entry matters, and
        // an entry that is over blocks the send.
        var budget = await BudgetAsync(configurationId, ct);
        var exceeded = budget.FirstOrDefault(c => c.InstanceId == instanceId && c.Over);
        if (exceeded is not null)
        {
            _logger.LogWarning(
                "Instance {Name} came back without the active configuration, but its part is over the license budget, so it was not sent.",
                instance.Name);
            return;
        }

        // Sends the member's junction to the core and only logs the outcome. This step also runs
        // when the core was found offline or in a failover group.
        var outcome = await AudioEngineGrpcClient.LoadConfiguration(_context, member.Id!.Value, _websockets);
        _logger.LogInformation(
            "Instance {Name} came back without the active configuration \"{Configuration}\"; sent it ({Outcome}).",
            instance.Name, member.AudioNetworkConfiguration?.Name, outcome);
    }

    /// <summary>
    /// Tells a core to stop running by sending it an empty full configuration.
    /// </summary>
    public async Task<bool> ClearCoreAsync(long instanceId, CancellationToken ct = default)
    {
        var client = _instances.GetClient(instanceId);
        // Returns false without sending anything when the core cannot be reached.
        if (client is null || !client.IsAlive || !_instances.IsOperable(instanceId)) return false;

        // An empty name with version 0, persisted; RunStateAsync later reads version 0 as "no
        // configuration".
        var request = new FullConfigurationRequest { ConfigurationName = string.Empty, ConfigurationVersion = 0, Persist = true };
        try
        {
            var result = await client.FullConfiguration(request);
            // Any status other than Success counts as not stopped.
            if (result != SystemActionStatus.Success)
            {
                _logger.LogWarning("Instance {Id} answered {Status} when asked to stop its configuration.", instanceId, result);
                return false;
            }
            _logger.LogInformation("Stopped the running configuration on instance {Id}.", instanceId);
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Could not stop the running configuration on instance {Id}.", instanceId);
            return false;
        }
    }

    /// <summary>True when an online core outside a failover group runs a configuration other than the one to keep.</summary>
    public static bool ShouldClear(CoreRunState state, long? keepConfigurationId) =>
        state.Online && !state.InFailoverGroup && state.RunningConfigurationId is { } running && running != keepConfigurationId;

    /// <summary>
    /// Makes a profile the one the node runs. It stops every core that runs a
    /// configuration, switches the flags, rebuilds the cores' assignments from the
    /// profile's allocations and pushes them.
    /// </summary>
    /// <remarks>
    /// Refuses when the profile's allocations add up to more than the global
    /// licence holds. Activation only clears; it never assigns a configuration.
    /// </remarks>
    public async Task<ProfileActivationOutcome> ActivateProfileAsync(long profileId, CancellationToken ct = default)
    {
        var profile = await _context.LicenseProfile.FindAsync([profileId], ct)
                      ?? throw new LicenseProfileException("Licensing profile not found.");
        var master = await GlobalMasterAsync(_context, ct)
                     ?? throw new LicenseProfileException("There is no license to allocate from.");

        // The plain sum of all the profile's per-core allocations is checked against the master.
        // Example: a master holding 8 of an item and two cores allocated 5 each gives 10, and
        // activation is refused. This sum does not use the pool sizes that SaveAllocationsAsync
        // applies.
        var available = LicenseItems.Of(master);
        var allocations = await AllocationsAsync(profileId, ct);
        var over = LicenseItems.Over(available, LicenseItems.Sum(allocations.Values));
        if (over.Count > 0)
            throw new LicenseProfileException(
                "This profile allocates more than the license holds: " + LicenseItems.Describe(over) + ".",
                true);

        // Every core running a configuration outside a failover group is stopped.
        var stopped = 0;
        var notStopped = new List<string>();
        // With no configuration to keep, every online core outside a failover group that runs
        // anything is stopped. A failure does not stop the loop; the core's name is collected
        // instead.
        foreach (var state in await RunStatesAsync(ct))
        {
            if (!ShouldClear(state, keepConfigurationId: null)) continue;
            if (await ClearCoreAsync(state.InstanceId, ct)) stopped++;
            else notStopped.Add(state.Name);
        }

        // Every other active profile is switched off before this one is switched on, so at most
        // one keeps the flag after the save.
        var currents = await _context.LicenseProfile.Where(p => p.IsActive && p.Id != profileId).ToListAsync(ct);
        foreach (var current in currents) current.IsActive = false;

        profile.IsActive = true;
        // Activation never picks a configuration; the profile starts with none active.
        profile.ActiveConfigurationId = null;
        profile.ActivatedAt = DateTimeOffset.UtcNow;
        // Saved before the rebuild because RebuildAssignmentsAsync calls EnsureDefaultAsync, which
        // looks up the active profile in the database and would otherwise still find the old one.
        await _context.SaveChangesAsync(ct);

        await RebuildAssignmentsAsync(_context, master, ct);
        var all = await _context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
            .ToListAsync(ct);
        // After activation every core's row is pushed, not only the changed ones.
        var push = await _allocation.PushAssignmentsAsync(master, all, null, ct, null);

        _logger.LogInformation(
            "Activated licensing profile {Profile}: stopped {Stopped} core(s), pushed its allocations to {Delivered} of {Total}.",
            profile.Name, stopped, push.Delivered, push.Total);
        return new ProfileActivationOutcome(stopped, notStopped, push);
    }

    /// <summary>
    /// Recomputes what the node is entitled to and pushes only where the value
    /// actually changed. Run this after the installed licence changes.
    /// </summary>
    public async Task<LicensePushOutcome> PushActiveAssignmentsAsync(CancellationToken ct = default)
    {
        var master = await GlobalMasterAsync(_context, ct);
        // Without a master licence nothing is rebuilt and nothing is pushed.
        if (master is null) return LicensePushOutcome.Empty;

        // The snapshot is read without tracking; tracked rows would be the same instances the
        // rebuild updates in place, and the comparison would see no change. Two rows for one core
        // would make ToDictionary throw.
        var before = (await _context.AssignedLicense.AsNoTracking()
                .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
                .ToListAsync(ct))
            .ToDictionary(a => a.AtherInstanceModelId!.Value, a => a.QUANTITIES);

        await RebuildAssignmentsAsync(_context, master, ct);

        var all = await _context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
            .ToListAsync(ct);
        // Compared as serialized text. A row the rebuild just created has no earlier value, so it
        // always counts as changed; rows with identical text are not pushed.
        var changed = all.Where(a => before.GetValueOrDefault(a.AtherInstanceModelId!.Value) != a.QUANTITIES).ToList();
        return changed.Count == 0 ? LicensePushOutcome.Empty : await _allocation.PushAssignmentsAsync(master, changed, null, ct, null);
    }

    /// <summary>
    /// Stops every core that is not a member of the given configuration but runs
    /// another one. Returns the names of the cores that could not be stopped.
    /// </summary>
    public async Task<IReadOnlyList<string>> ClearNonMembersAsync(long configurationId, CancellationToken ct = default)
    {
        // Member cores are skipped even when they run something else; a non-member already running
        // this configuration is also left alone, because ShouldClear keeps it.
        var members = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId).Select(j => j.AtherInstanceModelId).ToListAsync(ct);
        var failed = new List<string>();
        foreach (var state in await RunStatesAsync(ct))
        {
            if (members.Contains(state.InstanceId) || !ShouldClear(state, configurationId)) continue;
            // A failed stop does not end the loop; the core's name is returned instead.
            if (!await ClearCoreAsync(state.InstanceId, ct)) failed.Add(state.Name);
        }
        return failed;
    }

    // ---------------------------------------------------- active configuration

    /// <summary>Marks a configuration as the one its profile runs.</summary>
    public async Task MarkActiveConfigurationAsync(long configurationId, CancellationToken ct = default)
    {
        var profileId = await _context.AudioNetworkConfiguration
            .Where(c => c.Id == configurationId).Select(c => c.LicenseProfileModelId).FirstOrDefaultAsync(ct);
        var profile = await _context.LicenseProfile.FirstOrDefaultAsync(p => p.Id == profileId, ct);
        // Returns without change when the configuration or its profile is not found. The profile
        // does not have to be active for the mark to be stored.
        if (profile is null) return;

        profile.ActiveConfigurationId = configurationId;
        profile.UpdatedAt = DateTimeOffset.UtcNow;
        await _context.SaveChangesAsync(ct);
    }

    // ------------------------------------------------------ running configuration

    /// <summary>
    /// Says why a configuration must not be sent or run, or null when it may.
    /// </summary>
    public async Task<string?> RefuseLoadReasonAsync(long configurationId, bool perCore, CancellationToken ct = default)
    {
        var configuration = await _context.AudioNetworkConfiguration.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configurationId, ct);
        // A configuration that does not exist, or that belongs to no profile, gets no reason and
        // may be sent.
        if (configuration is null) return null;

        var profile = await _context.LicenseProfile.AsNoTracking()
            .FirstOrDefaultAsync(p => p.Id == configuration.LicenseProfileModelId, ct);
        if (profile is null) return null;
        if (!profile.IsActive)
            return $"\"{configuration.Name}\" belongs to the licensing profile \"{profile.Name}\", which is not active. " +
                   "Configurations of an inactive profile can be edited but not applied.";
        // Only a per-core send requires the active configuration; a whole-configuration send of
        // any configuration in the active profile passes.
        if (perCore && profile.ActiveConfigurationId != configurationId)
            return $"\"{configuration.Name}\" is not the active configuration. Activate it first; afterwards single cores can be applied.";

        return null;
    }

    // ------------------------------------------------------------------ budget

    /// <summary>
    /// For every core of a configuration, compares what it requires with what its
    /// profile allocates to it. A standby core of a redundancy cluster is charged
    /// with what the active core of its cluster requires.
    /// </summary>
    public async Task<IReadOnlyList<LicenseBudgetCore>> BudgetAsync(long configurationId, CancellationToken ct = default)
    {
        var configuration = await _context.AudioNetworkConfiguration.AsNoTracking()
                                .FirstOrDefaultAsync(c => c.Id == configurationId, ct)
                            ?? throw new LicenseProfileException("Configuration not found.");
        // A configuration without a profile has no allocations, so every core shows 0 allocated
        // against what it uses.
        var allocations = configuration.LicenseProfileModelId is { } profileId
            ? await AllocationsAsync(profileId, ct)
            : new Dictionary<long, IReadOnlyDictionary<string, int>>();

        var junctions = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AtherInstance)
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null)
            .ToListAsync(ct);
        var clusters = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // Standby core id to active core id. A standby listed in two clusters of the same
        // configuration would make ToDictionary throw.
        var standbyOf = clusters.ToDictionary(c => c.StandbyInstanceId, c => c.ActiveInstanceId);

        var result = new List<LicenseBudgetCore>();
        foreach (var j in junctions)
        {
            // A standby is charged with what its active core's junction requires. Example: in a
            // cluster with active A and standby B, B's usage is computed from A's junction. If A
            // has no junction here, B falls back to its own.
            var running = standbyOf.TryGetValue(j.AtherInstanceModelId, out var activeInstance)
                ? junctions.FirstOrDefault(x => x.AtherInstanceModelId == activeInstance) ?? j
                : j;
            var used = await LicenseCapacityPreflight.RequiredAsync(_context, running.Id!.Value, ct);
            var allocated = allocations.GetValueOrDefault(j.AtherInstanceModelId) ?? new Dictionary<string, int>();

            // Only per-core items that are used or allocated appear, each with its allocated and
            // used quantity.
            var items = LicenseItems.PerCore
                .Where(k => LicenseItems.Get(used, k) > 0 || LicenseItems.Get(allocated, k) > 0)
                .Select(k => new LicenseBudgetItem(k, LicenseItems.Get(allocated, k), LicenseItems.Get(used, k)))
                .ToList();
            // The core name is empty when the junction's core was not loaded.
            result.Add(new LicenseBudgetCore(j.AtherInstanceModelId, j.Id!.Value, j.AtherInstance?.Name ?? string.Empty, items));
        }
        return result;
    }
}
