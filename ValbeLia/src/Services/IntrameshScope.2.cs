using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services;

/// <summary>
/// What the Intramesh reach of a configuration is: which AtherInstance junctions
/// opted in, and the mesh core identity (the Intramesh id AtherNET reports at
/// registration) of every core online in the same Intramesh.
///
/// Editing, the source list and enumeration all ask this, with no per-row lookups.
/// </summary>
public sealed class IntrameshScope
{
    /// <summary>This configuration's own core has opted into an Intramesh#.
    /// Off → this core doesn't share globals at all: its own list is local-only
    /// and every remote source is refused.</summary>
    public bool Enabled { get; private init; }

    /// <summary>The junction the admin is viewing under (links serve a junction
    /// first and resolve up, so a name's junction can differ from this one).</summary>
    public long JunctionId { get; private init; }

    /// <summary>The configuration the edited item lives in.</summary>
    public long ConfigurationId { get; private init; }

    /// <summary>AtherInstance junction id → mesh core id, for every opted-in
    /// junction whose core has been online (and registered) since
    /// AtherInstance started tagging.</summary>
    public IReadOnlyDictionary<long, int> MeshCoreIdByJunction { get; private init; }
        = new Dictionary<long, int>();

    /// <summary>(configuration, kind, session) of every entity the Intramesh has
    /// opened — the only globals anyone may pick.</summary>
    public IReadOnlySet<(long ConfigurationId, EntityType Kind, uint SessionId)> Shared { get; private init; }
        = new HashSet<(long, EntityType, uint)>();

    /// <summary>AtherInstance junction ids in the configuration (the Intramesh's
    /// membership, by junction).</summary>
    private IReadOnlySet<long> _junctions = new HashSet<long>();

    /// <summary>The kinds globals are built from — one source everywhere a
    /// "shareable" decision is made (the Share button, the save guard, the
    /// enumeration, the tools' "share live" action), so the four can never
    /// disagree about what an Intramesh keeps in sync.</summary>
    public static readonly IReadOnlySet<EntityType> ShareableKinds = new HashSet<EntityType>
    {
        EntityType.ToneChannel,
        EntityType.InboundStream,
        EntityType.InputDeviceAudioStream,
        EntityType.AudioFile,
    };

    /// <summary>Reads the scope of the configuration the junction belongs to.</summary>
    public static async Task<IntrameshScope> LoadAsync(AppDbContext context, long junctionId)
    {
        var junction = await context.AtherInstanceAudioNetworkConfiguration
            .Include(j => j.AudioNetworkConfiguration)
            .FirstOrDefaultAsync(j => j.Id == junctionId);

        // An unknown junction yields a scope that is disabled and empty, with ConfigurationId 0.
        // Every remote source and member is then refused.
        if (junction is null)
            return new IntrameshScope { JunctionId = junctionId };

        var configurationId = junction.AudioNetworkConfigurationModelId;

        // My own core's opt-in, and which members its Intramesh# holds.
        var myCluster = await context.IntrameshClusterMember
            .Where(m => m.Cluster.AudioNetworkConfigurationModelId == configurationId)
            .Select(m => new { m.IntrameshClusterModelId, m.AtherInstanceModelId })
            .ToListAsync();

        // This is the cluster of the viewed junction's own core. It stays null when that core
        // isn't a member, and that null is what turns Enabled off.
        var enabled = myCluster
            .FirstOrDefault(m => m.AtherInstanceModelId == junction.AtherInstanceModelId)
            ?.IntrameshClusterModelId;

        // Only members of that same cluster count. When enabled is null this yields an empty set,
        // so no junction, shared item or mesh core id is loaded.
        var clusterInstances = myCluster
            .Where(m => enabled.HasValue && m.IntrameshClusterModelId == enabled.Value)
            .Select(m => m.AtherInstanceModelId)
            .ToHashSet();

        var junctions = await context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId
                        && j.Id != null)
            .Select(j => new { Id = j.Id.Value, j.AtherInstanceModelId,
                               MeshCoreId = j.AtherInstance.MeshCoreId })
            .ToListAsync();

        // This keeps the configuration's junctions whose core is in the cluster, including the
        // viewed junction's own. It is the membership that InConfiguration and TryRemoteSource
        // check.
        var remote = junctions.Where(j => clusterInstances.Contains(j.AtherInstanceModelId)).ToList();
        var junctionIds = remote.Select(j => j.Id).ToHashSet();

        var shared = new HashSet<(long, EntityType, uint)>();

        // There is one query per kind in ShareableKinds. Adding a kind there needs a matching loop
        // here, or none of its items can ever pass the Shared check.
        foreach (var t in await context.ToneChannel
                     .Where(x => x.IntrameshGlobal
                                 && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
                     .ToListAsync())
            shared.Add((t.AtherInstanceAudioNetworkConfigurationModelId, EntityType.ToneChannel, (uint)t.SessionId));

        foreach (var i in await context.InboundStream
                     .Where(x => x.IntrameshGlobal
                                 && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
                     .ToListAsync())
            shared.Add((i.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InboundStream, (uint)i.SessionId));

        foreach (var x in await context.InputDeviceAudioStream
                     .Where(x => x.IntrameshGlobal
                                 && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
                     .ToListAsync())
            shared.Add((x.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InputDeviceAudioStream, (uint)x.SessionId));

        foreach (var f in await context.AudioFile
                     .Where(x => x.IntrameshGlobal
                                 && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
                     .ToListAsync())
            shared.Add((f.AtherInstanceAudioNetworkConfigurationModelId, EntityType.AudioFile, f.SessionId));

        return new IntrameshScope
        {
            Enabled = enabled.HasValue,
            JunctionId = junctionId,
            ConfigurationId = configurationId,
            MeshCoreIdByJunction = remote
                .Where(j => j.MeshCoreId > 0)
                .ToDictionary(j => j.Id, j => j.MeshCoreId!.Value),
            Shared = shared,
            _junctions = junctionIds,
        };
    }

    /// <summary>The rule for a remote audio source (stream/tone as a source, a zone's
    /// listen-in target, a party-line source): Intramesh must be on, the source's
    /// junction must be in this Intramesh, its entity must be one the Intramesh has
    /// opened, and its core must have reported its mesh core id.</summary>
    public bool TryRemoteSource(AudioEntityModel source, out int coreId, out string reason)
    {
        // Set before any return so the out value is defined on refusal. Callers should only read
        // it when the method returns true.
        coreId = 0;
        var junction = source.AtherInstanceAudioNetworkConfigurationModelId;

        // This is checked first, so a disabled scope always gives this reason even when the other
        // conditions would fail too.
        if (!Enabled)
        {
            reason = "it is on another core and this configuration doesn't have Intramesh on";
            return false;
        }
        if (!_junctions.Contains(junction))
        {
            reason = "it is on a core that isn't in this configuration";
            return false;
        }
        // Membership alone is not enough. The exact configuration, kind and session must be
        // shared, so the same session id under another kind is refused.
        if (!Shared.Contains((junction, source.EntityType, source.SessionId)))
        {
            reason = "its core doesn't share it with the Intramesh";
            return false;
        }
        // This is checked last so that every earlier refusal keeps its own reason. The mesh core
        // id is only absent when the core never reported a positive one.
        if (!MeshCoreIdByJunction.TryGetValue(junction, out coreId))
        {
            reason = "its core hasn't reported its Intramesh id yet (it needs to connect once)";
            return false;
        }

        // An empty reason means accepted. The save guards clear it the same way.
        reason = "";
        return true;
    }

    /// <summary>
    /// The save guard: a remote source may be saved when it passes the rule above,
    /// or when only its core's Intramesh id is still missing.
    /// </summary>
    public bool CanSaveRemoteSource(AudioEntityModel source, out string reason)
    {
        // Reuses the rule above and then relaxes only the missing mesh core id case. The discarded
        // core id is 0 whenever the rule fails.
        if (TryRemoteSource(source, out _, out reason))
            return true;

        // A core that hasn't reported its mesh core id yet doesn't block the save.
        if (reason.StartsWith("its core hasn't reported", StringComparison.Ordinal))
        {
            reason = "";
            return true;
        }

        return false;
    }

    /// <summary>
    /// The save guard for a party line's remote members: Intramesh must be on, the
    /// member's core must be in this Intramesh and the party line must be shared.
    /// </summary>
    public bool CanSaveRemoteMember(PartyLineModel line, AudioEntityModel member, out string reason)
    {
        if (!Enabled)
        {
            reason = "the channel is on another core and this configuration doesn't have Intramesh on";
            return false;
        }
        // This goes through InConfiguration, the same membership set TryRemoteSource uses. No
        // shared entry or mesh core id is needed for a member.
        if (!InConfiguration(member.AtherInstanceAudioNetworkConfigurationModelId))
        {
            reason = "the channel is on a core that isn't in this configuration";
            return false;
        }
        // The source of a member relationship is the party line — the opt-in
        // lives in the line→channel direction only.
        if (!line.IntrameshGlobal)
        {
            reason = "the party line isn't shared with the Intramesh, so other cores' channels can't join it";
            return false;
        }

        reason = "";
        return true;
    }

    /// <summary>The mesh core id a junction's core registered with, when it is known.</summary>
    public int? MeshCoreId(long junctionId)
        => MeshCoreIdByJunction.TryGetValue(junctionId, out var id) ? id : null;

    /// <summary>Whether the junction is a member of the opted-in configuration.</summary>
    public bool InConfiguration(long junctionId) => _junctions.Contains(junctionId);
}
