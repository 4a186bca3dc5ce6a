/*
 * Keeps the stored audio-network rows (AudioEntity) in line with the entities that own them.
 * OwnersAsync reads each entity table and derives one owner per (junction, kind, id) key, keeping
 * only junctions that still exist. FindAsync, CheckAsync and SharedAsync all build on that list.
 * RepairAsync acts on the orphans and gaps that CheckAsync finds. ReleaseAsync, FollowAsync and
 * SetChannelsAsync change the rows of a single key, and the first two leave rows alone while a
 * second owner yields the same key. SetChannelsAsync and RepairAsync save their own changes, while
 * RemoveForJunctionsAsync, ReleaseAsync and FollowAsync only stage them on the context for the
 * caller to save.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services;

/// <summary>
/// Every <see cref="AudioEntityModel"/> row belongs to one entity and is found by
/// (junction, entity kind, entity id).
/// </summary>
public static class AudioEntityOwnership
{
    /// <summary>
    /// These strings are passed as the third argument of AudioEntityOwner for their kinds, next to
    /// literals such as "InboundStreams_Write" for other kinds; duplex streams reuse
    /// OutboundStreamsWrite for both of their keys.
    /// </summary>
    public const string PartyLinesWrite = "PartyLines_Write";
    public const string PanelConfigurationsWrite = "PanelConfigurations_Write";
    public const string OutboundStreamsWrite = "OutboundStreams_Write";
    public const string InputDevicesWrite = "InputDeviceAudioStream_Write";
    public const string OutputDevicesWrite = "OutputDeviceAudio_Write";

    /// <summary>
    /// Direction per channel-owning entity kind. Party lines and panels follow a
    /// different lifecycle.
    /// </summary>
    public static readonly IReadOnlyDictionary<EntityType, AudioDirection> ChannelDirections = new Dictionary<EntityType, AudioDirection>
    {
        [EntityType.InboundChannel]  = AudioDirection.Inbound,
        [EntityType.OutboundChannel] = AudioDirection.Outbound,
        [EntityType.InputDevice]    = AudioDirection.Inbound,
        [EntityType.OutputDevice]   = AudioDirection.Outbound,
        [EntityType.AudioFileChannel]      = AudioDirection.Inbound,
        [EntityType.ToneChannel]    = AudioDirection.Inbound,
        [EntityType.AudioRecording] = AudioDirection.Outbound,
        [EntityType.SipChannel]     = AudioDirection.Duplex,
    };

    /// <summary>
    /// Every entity kind that owns audio-network rows, including panels and party lines.
    /// </summary>
    public static readonly EntityType[] OwnedTypes =
        [.. ChannelDirections.Keys, EntityType.Panel, EntityType.PartyLine];

    /// <summary>
    /// The index is zero-based, so name "Desk" with index 0 gives "Desk - Channel 1".
    /// </summary>
    public static string DefaultChannelLabel(string name, int index) => $"{name} - Channel {index + 1}";

    /// <summary>
    /// A SIP account is named by its identity, "username@domain".
    /// </summary>
    public static string SipName(SipAccountModel account) => account.Username.Trim() + "@" + account.Domain.Trim();

    /// <summary>
    /// Every entity that owns audio-network rows, read from the entity tables
    /// themselves, optionally limited to one junction.
    /// </summary>
    public static async Task<List<AudioEntityOwner>> OwnersAsync(AppDbContext context, long? junctionId = null, CancellationToken ct = default)
    {
        // With a junction given, party lines come from PartyLineScope.ForJunction rather than a
        // plain filter, because a party line can be tied to a cluster instead of a junction.
        IQueryable<PartyLineModel> partyLines = junctionId is not null ? PartyLineScope.ForJunction(context, junctionId.Value) : context.PartyLine;

        // Each table is queried for only the needed columns, materialized, then mapped to owners
        // in memory; "junctionId == null ||" lets one query serve both all junctions and one.
        // Inbound streams with RedundantOfInboundStreamId set are skipped. A duplex stream yields
        // two owners with the same session id, one InboundChannel and one OutboundChannel. SIP
        // accounts are loaded whole because SipName needs Username and Domain. Panels use their Id
        // and recordings their RecordingId as the key's id.
        List<AudioEntityOwner> owners =
        [
            .. (await context.InboundStream
                .AsNoTracking()
                .Where(s => s.RedundantOfInboundStreamId == null && (junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId))
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .Select(s => new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InboundChannel, (uint)s.SessionId), s.StreamName, "InboundStreams_Write")),
            .. (await context.OutboundStream
                .AsNoTracking()
                .Where(s => junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .Select(s => new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.OutboundChannel, (uint)s.SessionId), s.StreamName, OutboundStreamsWrite)),
            .. (await context.DuplexStream
                .AsNoTracking()
                .Where(s => junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .SelectMany(s => new[]
                {
                    new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InboundChannel, (uint)s.SessionId), s.StreamName, OutboundStreamsWrite),
                    new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.OutboundChannel, (uint)s.SessionId), s.StreamName, OutboundStreamsWrite),
                }),
            .. (await context.InputDeviceAudioStream
                .AsNoTracking()
                .Where(s => junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .Select(s => new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InputDevice, (uint)s.SessionId), s.StreamName, InputDevicesWrite)),
            .. (await context.OutputDeviceAudio
                .AsNoTracking()
                .Where(s => junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .Select(s => new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.OutputDevice, (uint)s.SessionId), s.StreamName, OutputDevicesWrite)),
            .. (await context.AudioFile
                .AsNoTracking()
                .Where(s => junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .Select(s => new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.AudioFileChannel, (uint)s.SessionId), s.StreamName, "AudioFiles_Write")),
            .. (await context.ToneChannel
                .AsNoTracking()
                .Where(s => junctionId == null || s.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct))
                .Select(s => new AudioEntityOwner(new AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.ToneChannel, (uint)s.SessionId), s.StreamName, "ToneChannels_Write")),
            .. (await context.AudioRecording
                .AsNoTracking()
                .Where(r => junctionId == null || r.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(r => new { r.AtherInstanceAudioNetworkConfigurationModelId, r.RecordingId, r.RecordingName })
                .ToListAsync(ct))
                .Select(r => new AudioEntityOwner(new AudioEntityOwnerKey(r.AtherInstanceAudioNetworkConfigurationModelId, EntityType.AudioRecording, (uint)r.RecordingId), r.RecordingName, "AudioRecordings_Write")),

            // SIP accounts are named by their identity ("username@domain").
            .. (await context.SipAccount
                .AsNoTracking()
                .Where(a => junctionId == null || a.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .ToListAsync(ct))
                .Select(a => new AudioEntityOwner(new AudioEntityOwnerKey(a.AtherInstanceAudioNetworkConfigurationModelId, EntityType.SipChannel, (uint)a.SessionId), SipName(a), "SipAccounts_Write")),
            .. (await context.PanelConfiguration
                .AsNoTracking()
                .Where(p => junctionId == null || p.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .Select(p => new { p.Id, p.AtherInstanceAudioNetworkConfigurationModelId, p.PanelName })
                .ToListAsync(ct))
                .Select(p => new AudioEntityOwner(new AudioEntityOwnerKey(p.AtherInstanceAudioNetworkConfigurationModelId, EntityType.Panel, (uint)p.Id), p.PanelName, PanelConfigurationsWrite)),
        ];

        // A party line belongs either to a cluster or to a single junction.
        var partyLineRows = await partyLines
            .AsNoTracking()
            .Select(l => new
            {
                l.Id,
                Label = l.Label,
                AtherInstanceId = l.AtherInstanceAudioNetworkConfigurationModelId,
                ClusterId = l.IntrameshClusterModelId,
            })
            .ToListAsync(ct);
        // Caches each cluster's junction list so it is queried once; three party lines in cluster
        // 7 cause a single JunctionsOfCluster query.
        Dictionary<long, List<long>> junctionsOfCluster = new();

        foreach (var row in partyLineRows)
        {
            // A cluster's party line is owned by every junction of that cluster.
            IEnumerable<long> junctions;

            // A cluster id takes precedence, so a row with both a cluster and a junction id is
            // treated as a cluster party line.
            if (row.ClusterId is { } clusterId)
            {
                if (!junctionsOfCluster.TryGetValue(clusterId, out List<long>? all))
                {
                    junctionsOfCluster[clusterId] = all = await PartyLineScope.JunctionsOfCluster(context, clusterId).ToListAsync(ct);
                }

                junctions = all;
            }
            else if (row.AtherInstanceId is { } quameniaInstanceId)
            {
                junctions = [quameniaInstanceId];
            }
            else
            {
                // A party line with neither a cluster nor a junction yields no owner.
                junctions = [];
            }

            // With a junction given, only that junction is kept: cluster junctions [1, 2, 3] and
            // junctionId 2 give one owner on junction 2. Without one, each junction of the cluster
            // gets its own owner.
            foreach (long owningJunction in junctions.Where(_ => junctionId is not long covering || _ == covering))
            {
                // Id and Label are dereferenced with the null-forgiving operator, so a row with a
                // null Id throws here.
                owners.Add(new AudioEntityOwner(new AudioEntityOwnerKey(owningJunction, EntityType.PartyLine, (uint)row.Id!.Value), row.Label!, PartyLinesWrite));
            }
        }

        // An entity counts only where its junction still exists.
        HashSet<long> live = (await context.AtherInstanceAudioNetworkConfiguration
            .AsNoTracking()
            .Where(j => junctionId == null || j.Id == junctionId)
            .Select(j => j.Id!.Value)
            .ToListAsync(ct)).ToHashSet();

        // Drops every owner, party-line ones included, whose junction id is not among the existing
        // junctions read just above.
        return owners.Where(o => live.Contains(o.Key.JunctionId)).ToList();
    }

    /// <summary>
    /// The owner with the given key, or null when absent.
    /// </summary>
    public static async Task<AudioEntityOwner?> FindAsync(AppDbContext context, AudioEntityOwnerKey key, CancellationToken ct = default)
    {
        // Only the key's junction is scanned. The same key can come from more than one entity,
        // such as a duplex and an inbound stream with one session id, and then the first match is
        // returned.
        List<AudioEntityOwner> owners = await OwnersAsync(context, key.JunctionId, ct);

        return owners.FirstOrDefault(o => o.Key == key);
    }

    /// <summary>
    /// Every stored row that no entity owns, and every party line or panel that has
    /// no rows.
    /// </summary>
    public static async Task<AudioEntityConsistency> CheckAsync(AppDbContext context, long? junctionId = null, CancellationToken ct = default)
    {
        List<AudioEntityOwner> owners = await OwnersAsync(context, junctionId, ct);
        // A key set, so lookups below ignore how many owners share a key.
        HashSet<AudioEntityOwnerKey> owned = owners.Select(o => o.Key).ToHashSet();

        // Only rows of kinds in OwnedTypes are read, so rows of any other kind are never reported
        // as orphans.
        List<AudioEntityModel> stored = await context.AudioEntity
            .AsNoTracking()
            .Where(e => OwnedTypes.Contains(e.EntityType) && (junctionId == null || e.AtherInstanceAudioNetworkConfigurationModelId == junctionId))
            .ToListAsync(ct);

        // Keys of the stored rows; all channel rows of one entity collapse to a single key here.
        HashSet<AudioEntityOwnerKey> present = stored.Select(AudioEntityOwnerKey.Of).ToHashSet();

        // A row is an orphan when no owner produces its key, whatever its ChannelIndex.
        List<AudioEntityModel> orphans = stored.Where(e => !owned.Contains(AudioEntityOwnerKey.Of(e))).ToList();

        // Only panels and party lines are checked for a missing row.
        List<AudioEntityOwner> missing = owners
            .Where(o => (o.Key.EntityType == EntityType.Panel || o.Key.EntityType == EntityType.PartyLine) && !present.Contains(o.Key))
            .DistinctBy(o => o.Key)
            .ToList();

        return new AudioEntityConsistency(orphans, missing);
    }

    /// <summary>
    /// Removes rows no entity owns any more and creates one row for each owner
    /// reported missing.
    /// </summary>
    public static async Task<(int Removed, int Created)> RepairAsync(AppDbContext context, CancellationToken ct = default)
    {
        // The check covers every junction.
        AudioEntityConsistency check = await CheckAsync(context, ct: ct);

        if (check.IsConsistent)
        {
            return (0, 0);
        }

        // The orphans came from a no-tracking query, so they are loaded again by Id through a
        // query without AsNoTracking before removal.
        List<long?> orphanIds = check.Orphans.Select(o => o.Id).ToList();
        List<AudioEntityModel> orphanRows = await context.AudioEntity.Where(e => orphanIds.Contains(e.Id)).ToListAsync(ct);

        context.RemoveAudioEntities(orphanRows);

        foreach (AudioEntityOwner owner in check.Missing)
        {
            context.AudioEntity.Add(SingleEntity(owner));
        }

        // One save commits both the removals and the added rows.
        await context.SaveChangesAsync(ct);

        // Counts come from the check, not from how many rows the reload found.
        return (check.Orphans.Count, check.Missing.Count);
    }

    /// <summary>
    /// Builds the single row used for a missing panel or party line: channel index 0, Duplex
    /// direction, labelled with the owner's name, not yet added to the context.
    /// </summary>
    public static AudioEntityModel SingleEntity(AudioEntityOwner owner) => new()
    {
        Label = owner.Name,
        AtherInstanceAudioNetworkConfigurationModelId = owner.Key.JunctionId,
        EntityType = owner.Key.EntityType,
        SessionId = owner.Key.SessionId,
        ChannelIndex = 0,
        AudioDirection = AudioDirection.Duplex,
    };

    /// <summary>
    /// Matches every channel row of the key, whatever its ChannelIndex; the query has no
    /// AsNoTracking, so callers can change or remove what it returns.
    /// </summary>
    public static IQueryable<AudioEntityModel> EntitiesOf(AppDbContext context, AudioEntityOwnerKey key) => context.AudioEntity.Where(e =>
        e.AtherInstanceAudioNetworkConfigurationModelId == key.JunctionId &&
        e.EntityType == key.EntityType &&
        e.SessionId == key.SessionId);

    /// <summary>
    /// Removes the channel rows of every given junction.
    /// </summary>
    public static async Task RemoveForJunctionsAsync(AppDbContext context, IQueryable<long> junctionIds, CancellationToken ct = default)
    {
        // The ids are materialized first so the next query filters against an in-memory list.
        List<long> ids = await junctionIds.ToListAsync(ct);

        // Query filters are ignored so that every row of these junctions is found.
        List<AudioEntityModel> rows = await context.AudioEntity
            .IgnoreQueryFilters()
            .Where(e => ids.Contains(e.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync(ct);

        // The removal is only staged; the caller saves it.
        context.RemoveAudioEntities(rows);
    }

    /// <summary>
    /// Removes the rows an entity owns, unless another entity with the same key
    /// still owns them.
    /// </summary>
    public static async Task ReleaseAsync(AppDbContext context, AudioEntityOwnerKey key, CancellationToken ct = default)
    {
        // When more than one current entity yields this key, the rows still have an owner and are
        // kept.
        if (await SharedAsync(context, key, ct))
        {
            return;
        }

        List<AudioEntityModel> rows = await EntitiesOf(context, key).ToListAsync(ct);

        context.RemoveAudioEntities(rows);
    }

    /// <summary>
    /// Carries an entity's channel rows across when its key moves from one
    /// (junction, kind, identity) to another. The rows are removed instead when there
    /// is no new key, the kind changes, or the new key already has rows.
    /// </summary>
    public static async Task FollowAsync(AppDbContext context, AudioEntityOwnerKey? before, AudioEntityOwnerKey? after, CancellationToken ct = default)
    {
        // Nothing to carry when there was no previous key or the key did not change.
        if (before is not { } from || before == after)
        {
            return;
        }

        // As in ReleaseAsync, rows shared with another owner of the old key stay where they are.
        if (await SharedAsync(context, from, ct))
        {
            return;
        }

        List<AudioEntityModel> channels = await EntitiesOf(context, from).ToListAsync(ct);

        if (channels.Count == 0)
        {
            return;
        }

        // No new key, another kind, or a key that already has rows.
        if (after is not { } to || to.EntityType != from.EntityType || await EntitiesOf(context, to).AnyAsync(ct))
        {
            context.RemoveAudioEntities(channels);

            return;
        }

        // Only junction and session id change; the kind is already known to match, and labels and
        // channel indexes are kept. The changes are not saved here.
        foreach (AudioEntityModel entity in channels)
        {
            entity.AtherInstanceAudioNetworkConfigurationModelId = to.JunctionId;
            entity.SessionId = to.SessionId;
        }
    }

    /// <summary>
    /// Sets an entity's channels to one per label: surplus rows are removed, kept rows
    /// are relabelled and renumbered, and missing rows are added. A blank label falls
    /// back to the default channel label.
    /// </summary>
    public static async Task<List<AudioEntityModel>> SetChannelsAsync(AppDbContext context, AudioEntityOwner owner, IReadOnlyList<string> labels, CancellationToken ct = default)
    {
        AudioEntityOwnerKey key = owner.Key;
        // The indexer throws KeyNotFoundException for kinds missing from ChannelDirections, such
        // as Panel and PartyLine.
        AudioDirection direction = ChannelDirections[key.EntityType];

        // Removing channels and renumbering the rest must not be observable half done.
        bool inTransaction = context.Database.IsRelational();
        // A non-relational provider runs the same steps without a transaction.
        IDbContextTransaction? transaction = inTransaction ? await context.Database.BeginTransactionAsync(ct) : null;

        try
        {
            // Rows are taken in channel order, so the first ones are kept.
            List<AudioEntityModel> existing = await EntitiesOf(context, key).OrderBy(e => e.ChannelIndex).ThenBy(e => e.Id).ToListAsync(ct);

            // With five existing rows and three labels, the rows in positions 3 and 4 are removed
            // and saved before any kept row gets a new ChannelIndex.
            context.RemoveAudioEntities(existing.Skip(labels.Count).ToList());

            await context.SaveChangesAsync(ct);

            List<AudioEntityModel> kept = existing.Take(labels.Count).ToList();

            // Existing indexes [0, 2, 5] with three labels: kept[0] keeps 0 and is not saved here,
            // kept[1] becomes 1 and kept[2] becomes 2, each with its own save.
            for (int i = 0; i < kept.Count; i++)
            {
                kept[i].Label = labelFor(i);
                kept[i].AudioDirection = direction;

                // Each renumbered row is saved on its own.
                if (kept[i].ChannelIndex != i)
                {
                    kept[i].ChannelIndex = (uint)i;

                    await context.SaveChangesAsync(ct);
                }
            }

            // Two kept rows and four labels add new rows at indexes 2 and 3.
            for (int index = kept.Count; index < labels.Count; index++)
            {
                AudioEntityModel added = new()
                {
                    AtherInstanceAudioNetworkConfigurationModelId = key.JunctionId,
                    EntityType = key.EntityType,
                    SessionId = key.SessionId,
                    ChannelIndex = (uint)index,
                    Label = labelFor(index),
                    AudioDirection = direction,
                };

                context.AudioEntity.Add(added);
                kept.Add(added);
            }

            // Saves the new labels, directions and added rows, then commits. An exception before
            // the commit leaves the transaction uncommitted, and disposing it in finally rolls it
            // back.
            await context.SaveChangesAsync(ct);

            if (transaction is not null)
            {
                await transaction.CommitAsync(ct);
            }

            // The list holds kept rows then added ones, in channel-index order 0 to labels.Count -
            // 1.
            return kept;
        }
        finally
        {
            if (transaction is not null)
            {
                await transaction.DisposeAsync();
            }
        }

        // For owner "Desk", a blank label at index 1 becomes "Desk - Channel 2"; a label such as "
        // Mic " is trimmed to "Mic".
        string labelFor(int index) => string.IsNullOrWhiteSpace(labels[index]) ? AudioEntityOwnership.DefaultChannelLabel(owner.Name, index) : labels[index].Trim();
    }

    /// <summary>
    /// True when more than one entity on the key's junction yields the key. For example, a duplex
    /// stream and an inbound stream with the same session id both produce an InboundChannel key.
    /// </summary>
    private static async Task<bool> SharedAsync(AppDbContext context, AudioEntityOwnerKey key, CancellationToken ct)
    {
        List<AudioEntityOwner> owners = await OwnersAsync(context, key.JunctionId, ct);

        return owners.Count(o => o.Key == key) > 1;
    }
}
