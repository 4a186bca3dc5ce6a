/*
 * Works out how many license units an association's configuration needs and how much the
 * instance's license can hold, and packages both for a load decision. The need is counted from
 * enabled stream, recording and forwarding rows in the database. The capacity comes from the
 * instance's core over gRPC when it answers, otherwise from the newest admin-assigned license,
 * otherwise it is marked unknown. EvaluateAsync combines the two and logs the result, and
 * EvaluateWithResyncAsync wraps any evaluate delegate with one resync and at most one
 * re-evaluation.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;
using AudioDirection = ValbeLia.Models.Enums.AudioDirection;
using PacketForwardingKind = ValbeLia.Models.Enums.PacketForwardingKind;

namespace ValbeLia.Services;

public static class LicenseCapacityPreflight
{
    /// <summary>
    /// Mismatch and insufficiency are derived inside LicenseCapacityResult from the fields set
    /// here. instance.Id must be set, because the null-forgiving .Value throws
    /// InvalidOperationException when it is null.
    /// </summary>
    public static async Task<LicenseCapacityResult> EvaluateAsync(AppDbContext context,
        AtherInstanceManager atherInstanceManager, AtherInstanceModel instance, long associationId, ILogger logger,
        CancellationToken cancellationToken = default)
    {
        var required = await RequiredAsync(context, associationId, cancellationToken);
        // The two reads are awaited one after the other because both use the same DbContext, and
        // EF Core does not allow concurrent operations on one context.
        var resolved = await ResolveCapacityAsync(context, atherInstanceManager, instance, logger, cancellationToken);

        var result = new LicenseCapacityResult
        {
            Required = required,
            Capacity = resolved.Quantities,
            Source = resolved.Source,
            CapacityKnown = resolved.Known,
            IsDemo = resolved.IsDemo,
            CoreReported = resolved.CoreReported,
            AdminAssigned = resolved.AdminAssigned,
            PoolManaged = await LicenseResyncService.IsPoolManagedAsync(context, instance.Id!.Value,
                cancellationToken)
        };

        logger.LogInformation(
            "License capacity check for instance {InstanceName} ({InstanceId}): needs [{Required}], can hold [{Capacity}] (source {CapacitySource}, known {CapacityKnown}, demo {IsDemo}). Mismatch: {CapacityMismatch}. Blocking load: {IsInsufficient}",
            instance.Name, instance.Id, LicenseItems.Serialize(required),
            LicenseItems.Serialize(resolved.Quantities), result.Source, result.CapacityKnown, result.IsDemo,
            result.CapacityMismatch, result.IsInsufficient);

        return result;
    }

    /// <summary>
    /// Evaluates the preflight and, when the result may need a resync, resyncs the license and evaluates again
    /// if the resync pushed an update.
    /// </summary>
    public static async Task<(LicenseCapacityResult Result, Services.Licensing.LicenseResyncOutcome? Resync)>
        EvaluateWithResyncAsync(
            Func<CancellationToken, Task<LicenseCapacityResult>> evaluate,
            Func<CancellationToken, Task<Services.Licensing.LicenseResyncOutcome>> resync,
            CancellationToken cancellationToken = default)
    {
        // The evaluate delegate runs at most twice: once here and once more only if the resync
        // reports that it pushed an update.
        var result = await evaluate(cancellationToken);
        if (!result.MayNeedResync)
        {
            return (result, null);
        }

        var outcome = await resync(cancellationToken);
        if (outcome.Pushed)
        {
            result = await evaluate(cancellationToken);
        }

        // The resync outcome is returned even when nothing was pushed. A null outcome means no
        // resync was attempted.
        return (result, outcome);
    }

    public static async Task<IReadOnlyDictionary<string, int>> RequiredAsync(AppDbContext context,
        long associationId, CancellationToken cancellationToken = default)
    {
        // All audio entity rows for the association are loaded once, so ChannelsOf counts them in
        // memory instead of querying once per session.
        var entities = await context.AudioEntity
            .Where(ae => ae.AtherInstanceAudioNetworkConfigurationModelId == associationId)
            .Select(ae => new { ae.SessionId, ae.AudioDirection })
            .ToListAsync(cancellationToken);

        // A session with 3 matching entities adds 3. A session with none still adds 1. If a
        // session ID appears twice in a list, it is counted twice.
        int ChannelsOf(long sessionId, AudioDirection direction) =>
            Math.Max(1, entities.Count(e => e.SessionId == sessionId && e.AudioDirection == direction));

        // Redundant inbound streams are excluded, so a primary stream and its redundant copy need
        // channels only once. Outbound streams have no such filter.
        var inboundSessions = await context.InboundStream
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == associationId
                        && s.Enabled && s.RedundantOfInboundStreamId == null)
            .Select(s => s.SessionId)
            .ToListAsync(cancellationToken);

        var outboundSessions = await context.OutboundStream
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == associationId && s.Enabled)
            .Select(s => s.SessionId)
            .ToListAsync(cancellationToken);

        var recordingChannels = await context.AudioRecording
            .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == associationId && r.Enabled)
            .Select(r => r.NumberOfChannels)
            .ToListAsync(cancellationToken);

        // Worked example: inbound sessions with 2 and 0 inbound entities plus one duplex stream of
        // 4 channels give interface_channels = 2 + 1 + 4 = 7.
        var duplexChannels = await context.DuplexStream
            .Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == associationId && d.Enabled)
            .Select(d => d.NumberOfChannels)
            .ToListAsync(cancellationToken);

        var pfStreams = await context.PacketForwardingStream
            .Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == associationId && p.Enabled)
            .Select(p => new { p.Kind, p.NumberOfChannels })
            .ToListAsync(cancellationToken);

        // Channel counts below 1 count as 1 for duplex, recording and audio forwarding.
        // Video-over-IP and data forwarding count streams, not channels: two enabled video streams
        // add 2 whatever their channel numbers.
        return LicenseItems.Clean(new Dictionary<string, int>
        {
            ["interface_channels"] = inboundSessions.Sum(id => ChannelsOf(id, AudioDirection.Inbound)) +
                                     outboundSessions.Sum(id => ChannelsOf(id, AudioDirection.Outbound)) +
                                     duplexChannels.Sum(c => Math.Max(1, c)),
            ["recording_channels"] = recordingChannels.Sum(c => Math.Max(1, c)),
            ["audio_pf_channels"] = pfStreams
                .Where(p => p.Kind == PacketForwardingKind.Audio)
                .Sum(p => Math.Max(1, p.NumberOfChannels)),
            ["video_pf_streams"] = pfStreams.Count(p => p.Kind == PacketForwardingKind.Video),
            ["data_pf_streams"] = pfStreams.Count(p => p.Kind == PacketForwardingKind.Data)
        });
    }

    private static async Task<ResolvedCapacity> ResolveCapacityAsync(AppDbContext context,
        AtherInstanceManager atherInstanceManager, AtherInstanceModel instance, ILogger logger,
        CancellationToken cancellationToken)
    {
        // All rows are fetched and the newest is picked by CreatedAt in memory. Only that latest
        // assignment supplies the admin quantities and the license ID sent to the core.
        var assigned = await context.AssignedLicense
            .Where(a => a.AtherInstanceModelId == instance.Id)
            .ToListAsync(cancellationToken);
        var latestAssigned = assigned.OrderByDescending(a => a.CreatedAt).FirstOrDefault();
        IReadOnlyDictionary<string, int>? adminAssigned =
            latestAssigned == null ? null : LicenseItems.Of(latestAssigned);

        IReadOnlyDictionary<string, int>? coreReported = null;
        var isDemo = false;

        // With no client for the instance, no gRPC call is made and the code falls through to the
        // admin-assigned license.
        var client = atherInstanceManager.GetClient(instance.Id!.Value);
        if (client != null)
        {
            try
            {
                // If no license is assigned, an empty license ID is sent.
                var info = await client.GetCoreLicenseInfo(latestAssigned?.LICENSE_ID ?? string.Empty, cancellationToken);
                coreReported = LicenseItems.FromProto(info);
                // Any license mode other than Licensed is treated as demo.
                isDemo = info.LICENSEMODE != LicenseMode.Licensed;
            }
            catch (Grpc.Core.RpcException ex)
            {
                logger.LogInformation(
                    "Could not read the license from instance {InstanceId} ({StatusCode}) so falling back to the license Admin assigned",
                    instance.Id, ex.StatusCode);
            }
        }

        // A core report wins even when it differs from the admin assignment. The admin quantities
        // are still passed along so the result can carry both.
        if (coreReported != null)
        {
            return new ResolvedCapacity(true, coreReported, isDemo, LicenseCapacitySource.Core, coreReported,
                adminAssigned);
        }

        if (adminAssigned != null)
        {
            // The admin fallback never marks the license as demo, and it leaves CoreReported null.
            return new ResolvedCapacity(true, adminAssigned, false,
                LicenseCapacitySource.AdminAssignedLicense, null, adminAssigned);
        }

        logger.LogWarning(
            "No license capacity known for instance {InstanceId}. The instance did not report one and Admin has no assigned license for it. Skipping the capacity check.",
            instance.Id);
        // With no source at all, capacity is an empty map and Known is false. The log above states
        // that the capacity check is skipped in this case.
        return new ResolvedCapacity(false, new Dictionary<string, int>(), false, LicenseCapacitySource.Unknown, null,
            adminAssigned);
    }

    /// <summary>
    /// Holds the chosen capacity together with both raw sources. Quantities is the same dictionary
    /// as CoreReported or AdminAssigned, whichever source was chosen.
    /// </summary>
    private sealed record ResolvedCapacity(bool Known, IReadOnlyDictionary<string, int> Quantities, bool IsDemo,
        LicenseCapacitySource Source, IReadOnlyDictionary<string, int>? CoreReported,
        IReadOnlyDictionary<string, int>? AdminAssigned);
}
