/*
 * Builds an in-memory set of (configuration id, entity type, session id) keys for the disabled
 * rows of several stream, device, file, tone, SIP and party-line tables, then flags audio entities
 * whose key is in that set. LoadAsync runs one query per table, one after another on the same
 * context. Each query fetches only the two key columns of rows whose Enabled is false, and a local
 * helper tags them with an entity type. MarkAsync builds a fresh set on every call and writes
 * OwnerDisabled on each given entity through Owns.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services;

/// <summary>
/// Set of audio channels that belong to disabled configuration items. It is loaded in one go,
/// so ownership checks are in-memory.
/// </summary>
public sealed class DisabledConfigurationItems
{
    /// <summary>
    /// A match needs all three parts, so the same session id under another configuration or entity
    /// type does not match.
    /// </summary>
    private readonly HashSet<(long ConfigId, EntityType Type, uint SessionId)> _channels;

    /// <summary>
    /// Private, so every instance comes from LoadAsync with its set already filled.
    /// </summary>
    private DisabledConfigurationItems(HashSet<(long, EntityType, uint)> channels) => _channels = channels;

    /// <summary>
    /// Queries run in sequence and are all awaited before the instance exists, so callers never see
    /// a partly filled set.
    /// </summary>
    public static async Task<DisabledConfigurationItems> LoadAsync(AppDbContext context)
    {
        var channels = new HashSet<(long, EntityType, uint)>();

        // Captures the outer set and narrows each long session id to uint to fit the key. In the
        // default unchecked context, a value such as 4294967297 keeps only its low 32 bits and
        // becomes 1.
        void AddOwners(IEnumerable<(long ConfigId, long SessionId)> owners, EntityType type)
        {
            // HashSet.Add ignores keys already present, so rows sharing a key collapse into one
            // entry.
            foreach (var (config, session) in owners)
                channels.Add((config, type, (uint)session));
        }

        // Outbound stream (type 8).
        AddOwners((await context.OutboundStream
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.OutboundStream);

        // Inbound stream (type 9).
        AddOwners((await context.InboundStream
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.InboundStream);

        // Duplex stream registers both a type-9 and a type-8 channel row.
        var duplexOwners = (await context.DuplexStream
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId))
            .ToList();
        // The same owner pairs are added under both types, so an entity of either type with that
        // key counts as owned. ToList lets the list be enumerated twice without re-running the
        // projection.
        AddOwners(duplexOwners, EntityType.InboundStream);
        AddOwners(duplexOwners, EntityType.OutboundStream);

        // Input device streams (type 6).
        AddOwners((await context.InputDeviceAudioStream
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.InputDeviceStream);

        // Output device streams (type 7).
        AddOwners((await context.OutputDeviceAudio
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.OutputDeviceStream);

        // Audio files (type 10).
        AddOwners((await context.AudioFile
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, (long)s.SessionId)), EntityType.File);

        // Tone channels (type 11).
        AddOwners((await context.ToneChannel
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId)), EntityType.ConfigurableTone);

        // SIP accounts (type 13).
        AddOwners((await context.SipAccount
            .Where(s => !s.Enabled)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.SessionId })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, (long)s.SessionId)), EntityType.SipAccount);

        // Party lines (type 4, which uses Id as its session id).
        AddOwners((await context.PartyLine
            .Where(s => !s.Enabled && s.Id != null)
            .Select(s => new { s.QuameniaInstanceAudioNetworkConfigurationModelId, s.Id })
            .ToListAsync())
            .Select(s => (s.QuameniaInstanceAudioNetworkConfigurationModelId, s.Id!.Value)), EntityType.PartyLine);

        return new DisabledConfigurationItems(channels);
    }

    /// <summary>
    /// Works only on the loaded snapshot, so changes made to the database after LoadAsync are not
    /// seen.
    /// </summary>
    public bool Owns(AudioEntityModel entity)
    {
        // A null entity yields false instead of throwing.
        return entity != null &&
               _channels.Contains((entity.QuameniaInstanceAudioNetworkConfigurationModelId, entity.EntityType, entity.SessionId));
    }

    /// <summary>
    /// Sets OwnerDisabled on each entity from a single set load (idempotent).
    /// </summary>
    public static async Task<List<AudioEntityModel>> MarkAsync(AppDbContext context, List<AudioEntityModel> entities)
    {
        // Every call reloads all tables. Code that marks several lists can call LoadAsync once and
        // use Owns instead.
        var owned = await LoadAsync(context);
        // The flag is overwritten, not only set, so an entity whose owner is enabled again goes
        // back to false.
        foreach (var entity in entities)
            entity.OwnerDisabled = owned.Owns(entity);
        // Returns the same list instance that was changed in place.
        return entities;
    }
}
