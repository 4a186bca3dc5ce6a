/*
 * Builds an in-memory set of disabled audio items, each keyed by configuration id, entity type and
 * session id, and uses it to flag audio entities. LoadAsync queries the stream, device, file,
 * tone, SIP and party-line tables for rows whose Enabled is false and adds each row's key under
 * one or more entity types. Owns tests whether an entity's key is in the set. MarkAsync loads the
 * set and writes that result into each entity's OwnerDisabled. The set is fixed once built, so
 * each MarkAsync call reloads it from the database.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services;

public sealed class DisabledConfigurationItems
{
    /// <summary>
    /// Value-tuple keys compare all three parts, so a key produced by more than one query is stored
    /// once.
    /// </summary>
    private readonly HashSet<(long ConfigurationId, EntityType Type, uint SessionId)> _channels;
    private DisabledConfigurationItems(HashSet<(long ConfigurationId, EntityType Type, uint SessionId)> channels)
    {
        _channels = channels;
    }

    public static async Task<DisabledConfigurationItems> LoadAsync(AppDbContext context)
    {
        var channels = new HashSet<(long, EntityType, uint)>();
        var disabledGlobal = new List<uint>();
        // Adds every owner under the given type, casting each long session id to uint to match the
        // key shape.
        void Add(IEnumerable<(long ConfigurationId, long SessionId)> owners, EntityType type)
        {
            foreach (var (configurationId, sessionId) in owners)
                channels.Add((configurationId, type, (uint)sessionId));
        }

        Add((await context.OutboundStream.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.OutboundChannel);
        // Inbound streams with a RedundantOfInboundStreamId are left out, so only non-redundant
        // streams are added here.
        Add((await context.InboundStream.Where(s => !s.Enabled && s.RedundantOfInboundStreamId == null).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.InboundChannel);
        // Materialized with ToList because it is enumerated twice: a disabled duplex stream in
        // configuration 5 with session 7 yields both (5, InboundChannel, 7) and (5,
        // OutboundChannel, 7).
        var duplexOwners = (await context.DuplexStream.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId)).ToList();
        Add(duplexOwners, EntityType.InboundChannel);
        Add(duplexOwners, EntityType.OutboundChannel);
        Add((await context.InputDeviceAudioStream.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.InputDevice);
        Add((await context.OutputDeviceAudio.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.OutputDevice);
        // The session id is widened to long here so the tuple matches the helper's signature.
        Add((await context.AudioFile.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, (long)s.SessionId)), EntityType.AudioFileChannel);
        Add((await context.ToneChannel.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.ToneChannel);
        Add((await context.SipAccount.Where(s => !s.Enabled).Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId }).ToListAsync())
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId, (long)s.SessionId)), EntityType.SipChannel);
        // Party lines use their Id as the session id, so rows with a null Id are skipped.
        var disabledModes = await context.PartyLine.Where(s => !s.Enabled && s.Id != null)
            .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.IntrameshClusterModelId, s.Id }).ToListAsync();
        // Only party lines with an instance configuration id are added directly, which is why the
        // null-forgiving Value is reached only on non-null values.
        Add(disabledModes.Where(s => s.AtherInstanceAudioNetworkConfigurationModelId.HasValue)
            .Select(s => (s.AtherInstanceAudioNetworkConfigurationModelId!.Value, s.Id!.Value)), EntityType.PartyLine);
        // Party lines tied to a cluster, not an instance, are disabled everywhere: every PartyLine
        // entity with the same session id is flagged, whatever configuration it belongs to.
        disabledGlobal = disabledModes.Where(s => s.IntrameshClusterModelId.HasValue).Select(s => (uint)s.Id!.Value).ToList();
        // Skips the AudioEntity query when no cluster party line is disabled.
        if (disabledGlobal.Count > 0)
        {
            // Each match is added with its own configuration id, so a cluster party line with id 3
            // flags (c, PartyLine, 3) for every configuration c holding such an entity.
            var globalEntities = await context.AudioEntity.Where(e => (int)e.EntityType == (int)EntityType.PartyLine && disabledGlobal.Contains(e.SessionId))
                .Select(e => new { AtherInstanceAudioNetworkConfigurationModelId = e.AtherInstanceAudioNetworkConfigurationModelId, e.SessionId }).ToListAsync();
            Add(globalEntities.Select(e => (e.AtherInstanceAudioNetworkConfigurationModelId, (long)e.SessionId)), EntityType.PartyLine);
        }
        return new DisabledConfigurationItems(channels);
    }

    /// <summary>
    /// A null entity yields false instead of throwing.
    /// </summary>
    public bool Owns(AudioEntityModel entity) => entity != null
        && _channels.Contains((entity.AtherInstanceAudioNetworkConfigurationModelId, entity.EntityType, entity.SessionId));

    /// <summary>
    /// Updates the passed entities in place and returns the same list.
    /// </summary>
    public static async Task<List<AudioEntityModel>> MarkAsync(AppDbContext context, List<AudioEntityModel> entities)
    {
        var owned = await LoadAsync(context);
        foreach (var e in entities) e.OwnerDisabled = owned.Owns(e);
        return entities;
    }
}
