/*
 * Builds the PrepareEventRequest for one event as seen by the peer identified by subjectPeerKey.
 * SchedulerMeshBuilder.BuildFor yields that peer's party lines, and each becomes one row holding
 * role ids, a stream format, resource bindings and peer links. The stream format falls back to the
 * shared default, and its packet time is converted once and reused for every row. Resource
 * bindings and roles are matched to rows by PartyLineKey.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The properties are init-only, so the shared Default instance (L16, 48 kHz, 10 ms packets) cannot
/// be changed once built.
/// </summary>
public sealed class SchedulerStreamFormat
{
    public static readonly SchedulerStreamFormat Default = new();

    public string Codec { get; init; } = "L16";
    public int SampleRate { get; init; } = 48_000;
    public int PacketTimeMicroseconds { get; init; } = 10_000;
}

/// <summary>
/// For party lines, ChannelIndex is replaced by zero when converted, so any value given here is
/// ignored for them.
/// </summary>
public sealed class SchedulerResourceBindingDefinition
{
    public required string PartyLineKey { get; init; }
    public required string ResourceKey { get; init; }
    public required string Label { get; init; }
    public required Models.Enums.EntityType EntityType { get; init; }
    public required long SessionId { get; init; }
    public required int ChannelIndex { get; init; }
    public IReadOnlyList<string> ExclusionKeys { get; init; } = [];
    public required bool Inbound { get; init; }
    public required bool Outbound { get; init; }
}

public static class SchedulerPrepareRequestFactory
{
    public const int ChannelsPerPartyLine = 1;
    public const int DefaultSampleRate = 48_000;

    /// <summary>
    /// Party lines carry no channel index of their own, so it is always zero for them.
    /// </summary>
    public static int EffectiveChannelIndex(Models.Enums.EntityType entityType, int channelIndex) =>
        entityType == Models.Enums.EntityType.PartyLine ? 0 : channelIndex;

    /// <summary>
    /// Resource key in the form <c>res-{type}-{sessionId}-{channel}</c>.
    /// </summary>
    public static string ResourceKeyOf(Models.Enums.EntityType entityType, long sessionId, int channelIndex) =>
        $"res-{entityType}-{sessionId}-{EffectiveChannelIndex(entityType, channelIndex)}";

    /// <summary>
    /// ExclusionKeys is appended with AddRange after the rest of the message is built; an empty
    /// list adds nothing.
    /// </summary>
    public static EventResourceBinding ToProto(SchedulerResourceBindingDefinition resource)
    {
        var proto = ToProtoWithoutExclusions(resource);
        proto.ExclusionKeys.AddRange(resource.ExclusionKeys);
        return proto;
    }

    private static EventResourceBinding ToProtoWithoutExclusions(SchedulerResourceBindingDefinition resource) =>
        new()
        {
            ResourceKey = resource.ResourceKey,
            Label = resource.Label,
            Channel = new AudioChannel
            {
                EntityType = Utilities.EntityTypeToProtoEntityType(resource.EntityType),
                SessionId = (uint)resource.SessionId,
                ChannelIndex = EffectiveChannelIndex(resource.EntityType, resource.ChannelIndex),
            },
            Inbound = resource.Inbound,
            Outbound = resource.Outbound,
        };

    public static PrepareEventRequest Build(
        string eventGuid,
        string eventName,
        long startUtcMs,
        long totalDurationSeconds,
        string subjectPeerKey,
        IReadOnlyList<SchedulerMeshCore> cores,
        IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines,
        string? audioInterfaceAddress = null,
        SchedulerStreamFormat? format = null,
        IReadOnlyList<SchedulerResourceBindingDefinition>? resources = null,
        IReadOnlyDictionary<string, IReadOnlyList<long>>? partyLineRoles = null)
    {
        // A null format means the default codec, rate and packet time apply to every row.
        format ??= SchedulerStreamFormat.Default;
        // Both the packet time and its custom microsecond value are computed once here and copied
        // into each row's format below.
        var packetTime = Utilities.MicrosecondsToPacketTime(format.PacketTimeMicroseconds, out var customMicroseconds);

        var request = new PrepareEventRequest
        {
            EventId = eventGuid,
            EventName = eventName,
            StartUtcMs = startUtcMs,
            TotalDurationSeconds = totalDurationSeconds,
            AudioInterfaceAddress = audioInterfaceAddress ?? string.Empty,
        };

        foreach (var partyLine in SchedulerMeshBuilder.BuildFor(subjectPeerKey, cores, partyLines))
        {
            // Role ids keep only positive values that fit in uint, with duplicates removed: {0, 5,
            // 5, 5000000000} gives [5]. A null role map, or a key missing from it, gives an empty
            // list.
            var row = new EventPartyLine
            {
                PartyLineKey = partyLine.PartyLineKey,
                Label = partyLine.Label,
                Page = partyLine.Page,
                Hidden = partyLine.Hidden,
            };
            // The client speaks UInt32 role ids, a role id above that range would be dropped here
            // instead of wrapping to a wrong one.
            row.RoleIds.Add(partyLineRoles != null && partyLineRoles.TryGetValue(partyLine.PartyLineKey, out var roleIds)
                ? roleIds.Where(id => id > 0 && id <= uint.MaxValue).Select(id => (uint)id).Distinct()
                : []);
            // Each row declares ChannelsPerPartyLine (one) channel, whatever the requested format.
            row.Format = new EventStreamFormat
            {
                NumberOfChannels = ChannelsPerPartyLine,
                SampleRate = format.SampleRate,
                Codec = Utilities.StringToCodec(format.Codec),
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = customMicroseconds,
            };
            // A null resources list yields no bindings. A binding whose PartyLineKey matches no
            // row from BuildFor is never sent, and the whole list is scanned again for every row.
            foreach (var resource in resources?.Where(r => r.PartyLineKey == partyLine.PartyLineKey) ?? [])
            {
                row.Resources.Add(ToProto(resource));
            }
            // Every peer link is marked as UDP; the link itself carries no protocol choice.
            foreach (var link in partyLine.Peers)
            {
                row.Peers.Add(new EventPeerLink
                {
                    PeerKey = link.PeerKey,
                    PeerLabel = link.PeerLabel,
                    SendToIpAddress = link.SendToIpAddress,
                    SendToPort = link.SendToPort,
                    ListenPort = link.ListenPort,
                    ExpectSourceIpAddress = link.ExpectSourceIpAddress,
                    TransportProtocol = TransportProtocol.Udp,
                });
            }
            // Rows are added in the order BuildFor returns the party lines.
            request.PartyLines.Add(row);
        }

        return request;
    }
}
