/*
 * Checks whether a Quamenia instance's license can hold what one audio network configuration
 * needs. EvaluateAsync first counts the required quantity per license feature from the database,
 * then resolves the instance's capacity, and packs both into a LicenseCapacityResult that it logs
 * and returns. Capacity comes from the instance itself when its client answers, otherwise from the
 * newest license assigned to it, otherwise it is marked unknown with an empty map. The mismatch
 * and blocking flags are read from the result, not computed here.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services;

public static class LicenseCapacityPreflight
{
    /// <summary>
    /// The two lookups are awaited one after the other because both use the same AppDbContext,
    /// which does not support concurrent queries.
    /// </summary>
    public static async Task<LicenseCapacityResult> EvaluateAsync(
        AppDbContext context,
        QuameniaInstanceManager quameniaInstanceManager,
        QuameniaInstanceModel instance,
        long associationId,
        ILogger logger,
        CancellationToken cancellationToken = default)
    {
        var required = await RequiredAsync(context, associationId, cancellationToken);
        var capacity = await ResolveCapacityAsync(context, quameniaInstanceManager, instance, logger, cancellationToken);

        var result = new LicenseCapacityResult
        {
            Required = required,
            Capacity = capacity.Quantities,
            Source = capacity.Source,
            CapacityKnown = capacity.Known,
            IsDemo = capacity.IsDemo,
            CoreReported = capacity.CoreReported,
            AdminAssigned = capacity.AdminAssigned
        };

        // Both quantity maps are logged in their serialized form, next to the result's own
        // mismatch and insufficiency flags.
        logger.LogInformation(
            "License capacity check for instance {InstanceName} ({InstanceId}): needs [{Required}], can hold [{Capacity}] (source {CapacitySource}, known {CapacityKnown}, demo {IsDemo}). Mismatch: {CapacityMismatch}. Blocking load: {IsInsufficient}",
            instance.Name,
            instance.Id,
            LicenseItems.Serialize(required),
            LicenseItems.Serialize(capacity.Quantities),
            result.Source,
            result.CapacityKnown,
            result.IsDemo,
            result.CapacityMismatch,
            result.IsInsufficient);

        return result;
    }

    /// <summary>
    /// What this config needs, one entry per license feature. Interface channels are counted
    /// per enabled stream from the audio entities of its session and direction, at least one
    /// per stream, plus the channels of the duplex streams.
    /// </summary>
    public static async Task<IReadOnlyDictionary<string, int>> RequiredAsync(
        AppDbContext context,
        long associationId,
        CancellationToken cancellationToken = default)
    {
        // Only session and direction are loaded, so the per-stream counts below run in memory
        // without further queries.
        var entities = await context.AudioEntity
            .Where(ae => ae.QuameniaInstanceAudioNetworkConfigurationModelId == associationId)
            .Select(ae => new { ae.SessionId, ae.AudioDirection })
            .ToListAsync(cancellationToken);

        // Counts the loaded entities with this session and direction, with a floor of one. For
        // example, a session with three input entities gives 3 and a session with none gives 1.
        // Two enabled streams on the same session each get the full count.
        int Distinct(long sessionId, AudioDirection direction) =>
            Math.Max(1, entities.Count(e => e.SessionId == sessionId && e.AudioDirection == direction));

        var inputStreams = await context.InboundStream
            .Where(s => s.QuameniaInstanceAudioNetworkConfigurationModelId == associationId && s.Enabled)
            .Select(s => s.SessionId)
            .ToListAsync(cancellationToken);
        var outputStreams = await context.OutboundStream
            .Where(s => s.QuameniaInstanceAudioNetworkConfigurationModelId == associationId && s.Enabled)
            .Select(s => s.SessionId)
            .ToListAsync(cancellationToken);

        // For example, enabled input streams on sessions 1, 1 and 2, where session 1 has two input
        // entities and session 2 has none, give 2 + 2 + 1 = 5.
        var interfaceChannels =
            inputStreams.Sum(s => Distinct(s, AudioDirection.Input)) +
            outputStreams.Sum(s => Distinct(s, AudioDirection.Output));

        // A recording with zero or fewer channels still counts as one channel.
        var recordingChannels = (await context.AudioRecording
            .Where(r => r.QuameniaInstanceAudioNetworkConfigurationModelId == associationId && r.Enabled)
            .Select(r => r.NumberOfChannels)
            .ToListAsync(cancellationToken))
            .Sum(c => Math.Max(1, c));

        // Duplex channels use the same floor of one and are added to interface_channels below, not
        // listed as a feature of their own.
        var duplexChannels = (await context.DuplexStream
            .Where(d => d.QuameniaInstanceAudioNetworkConfigurationModelId == associationId && d.Enabled)
            .Select(d => d.NumberOfChannels)
            .ToListAsync(cancellationToken))
            .Sum(c => Math.Max(1, c));

        // One query loads every enabled forwarding stream, and it is split by kind in memory.
        var packetForwarding = await context.PacketForwardingStream
            .Where(p => p.QuameniaInstanceAudioNetworkConfigurationModelId == associationId && p.Enabled)
            .Select(p => new { p.Kind, p.NumberOfChannels })
            .ToListAsync(cancellationToken);

        // Audio and AoipAudioUdp streams are counted by channels. Video and data streams below are
        // counted per stream, whatever their channel count. Any other kind is left out.
        var audioChannels = packetForwarding
            .Where(p => p.Kind == PacketForwardingKind.Audio || p.Kind == PacketForwardingKind.AoipAudioUdp)
            .Sum(p => Math.Max(1, p.NumberOfChannels));

        var videoStreams = packetForwarding.Count(p => p.Kind == PacketForwardingKind.Video);
        var dataStreams = packetForwarding.Count(p => p.Kind == PacketForwardingKind.Data);

        return LicenseItems.Clean(new Dictionary<string, int>
        {
            ["interface_channels"] = interfaceChannels + duplexChannels,
            ["recording_channels"] = recordingChannels,
            ["audio_pf_channels"] = audioChannels,
            ["video_pf_streams"] = videoStreams,
            ["data_pf_streams"] = dataStreams
        });
    }

    /// <summary>
    /// What the instance can hold: what the instance reports itself, and otherwise the
    /// latest license Admin assigned to it.
    /// </summary>
    private static async Task<ResolvedCapacity> ResolveCapacityAsync(
        AppDbContext context,
        QuameniaInstanceManager quameniaInstanceManager,
        QuameniaInstanceModel instance,
        ILogger logger,
        CancellationToken cancellationToken)
    {
        // All assignments for the instance are loaded and the newest by CreatedAt is picked in
        // memory. The result is null when none exist.
        var assignment = (await context.AssignedLicense
                .Where(a => a.QuameniaInstanceModelId == instance.Id)
                .ToListAsync(cancellationToken))
            .OrderByDescending(a => a.CreatedAt)
            .FirstOrDefault();

        var adminAssigned = assignment == null ? null : LicenseItems.Of(assignment);

        IReadOnlyDictionary<string, int>? coreReported = null;
        var isDemo = false;

        // The instance must already have an Id, because a null Id throws here before any client
        // lookup.
        var client = quameniaInstanceManager.GetClient(instance.Id!.Value);
        if (client != null)
        {
            try
            {
                // Sends the newest assignment's license id, or an empty string when no assignment
                // exists.
                var licenseInfo = await client.GetCoreLicenseInfo(assignment?.LICENSE_ID ?? string.Empty, cancellationToken);
                coreReported = LicenseItems.FromProto(licenseInfo);
                // Any license mode other than Licensed is treated as demo.
                isDemo = licenseInfo.LICENSEMODE != ValbeLia.Protos.LicenseMode.Licensed;
            }
            catch (Grpc.Core.RpcException ex)
            {
                // Only RpcException is caught, so other failures propagate. coreReported stays
                // null, and the code falls back to the assigned license.
                logger.LogInformation(
                    "Could not read the license from instance {InstanceId} ({StatusCode}) so falling back to the license Admin assigned",
                    instance.Id, ex.StatusCode);
            }
        }

        // The instance's own report wins over the assigned license. Both are still returned so the
        // result can compare them.
        if (coreReported != null)
        {
            return new ResolvedCapacity(true, coreReported, isDemo, LicenseCapacitySource.Core, coreReported, adminAssigned);
        }

        if (adminAssigned != null)
        {
            // An assigned license is never treated as demo.
            return new ResolvedCapacity(true, adminAssigned, false, LicenseCapacitySource.AdminAssignedLicense, null, adminAssigned);
        }

        logger.LogWarning(
            "No license capacity known for instance {InstanceId}. The instance did not report one and Admin has no assigned license for it. Skipping the capacity check.",
            instance.Id);

        // adminAssigned is always null at this point. Known is false and the empty map means no
        // capacity.
        return new ResolvedCapacity(false, new Dictionary<string, int>(), false, LicenseCapacitySource.Unknown, null, adminAssigned);
    }

    /// <summary>
    /// Known is true for Core and AdminAssignedLicense sources. CoreReported is set only when the
    /// instance itself answered.
    /// </summary>
    private sealed record ResolvedCapacity(
        bool Known,
        IReadOnlyDictionary<string, int> Quantities,
        bool IsDemo,
        LicenseCapacitySource Source,
        IReadOnlyDictionary<string, int>? CoreReported,
        IReadOnlyDictionary<string, int>? AdminAssigned);
}
