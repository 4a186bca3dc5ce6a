/*
 * Defines the API shapes for a remote connection's live status, its connected peers, SRT link
 * statistics and receiver statistics. Extension methods build these shapes from the matching proto
 * messages. The top-level ToDto copies scalar fields one for one and hands nested messages to the
 * peer, SRT and receive-statistics overloads. It also turns the proto's presence flags into nulls.
 * Conversion runs only from proto to DTO.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Live status of a configured remote connection, as returned by the API. Mirrors the
    /// <c>RemoteConnectionLiveStatus</c> proto message.
    /// </summary>
    public class RemoteConnectionLiveStatusDto
    {
        public RemoteConnectionStatus Status { get; set; }
        /// <summary>
        /// Holds a new list copied from the proto's repeated field, so editing it leaves the proto
        /// untouched.
        /// </summary>
        public List<RemoteConnectionError> Errors { get; set; } = new();
        public string LastError { get; set; } = string.Empty;
        /// <summary>
        /// Like the other UnixMs fields, this is a count of milliseconds since the Unix epoch, held
        /// as a signed 64-bit value.
        /// </summary>
        public long SampledAtUnixMs { get; set; }
        public string ResolvedInterfaceAddress { get; set; } = string.Empty;

        public bool Connected { get; set; }
        public long ConnectedSinceUnixMs { get; set; }
        public uint ConnectCount { get; set; }

        public long LastPacketReceivedUnixMs { get; set; }
        public long LastPacketSentUnixMs { get; set; }

        public ulong PacketsReceived { get; set; }
        public ulong BytesReceived { get; set; }
        public ulong PacketsSent { get; set; }
        public ulong BytesSent { get; set; }

        public ulong PacketsDropped { get; set; }
        public ulong SendErrors { get; set; }
        public ulong UnmatchedPackets { get; set; }

        public uint RejectedConnectionCount { get; set; }

        public bool Multicast { get; set; }

        public bool MulticastJoined { get; set; }

        public uint ConnectedPeerCount { get; set; }

        /// <summary>
        /// Connected peers, one entry per peer.
        /// </summary>
        public List<RemoteConnectionPeerDto> Peers { get; set; } = new();

        /// <summary>
        /// SRT link statistics; null when none were reported.
        /// </summary>
        public SrtStatisticsDto? SrtStatistics { get; set; }

        /// <summary>
        /// Copied as reported, as are FilteredSenderPackets and the counters below; the DTO does no
        /// arithmetic of its own.
        /// </summary>
        public uint StreamsSharingPort { get; set; }
        public ulong FilteredSenderPackets { get; set; }

        /// <summary>
        /// Uses the Models enum, not the proto enum. The value is cast by number, so both enums
        /// must keep the same numeric values.
        /// </summary>
        public ValbeLia.Models.Enums.ClockReference ClockReference { get; set; }
        /// <summary>
        /// Null when the proto reports no latency, so "not measured" stays distinct from a measured
        /// 0 ms. JitterMs follows the same rule.
        /// </summary>
        public double? LatencyMs { get; set; }
        public double? JitterMs { get; set; }

        /// <summary>Receiver-side statistics, cumulative since <see cref="StatisticsResetUnixMs"/>; null when none were reported.</summary>
        public ReceiveStatisticsDto? ReceiveStatistics { get; set; }

        /// <summary>Unix-ms of the last statistics reset.</summary>
        public long StatisticsResetUnixMs { get; set; }

        /// <summary>Media clock offset in ticks, or null when unknown.</summary>
        public long? MediaClockOffsetTicks { get; set; }
        public ulong MediaClockOffsetUpdates { get; set; }

        public ulong HeldForCalibration { get; set; }
        public ulong PacketsConcealed { get; set; }
        public ulong ConcealedThenArrived { get; set; }
        public ulong ConcealmentFades { get; set; }
        public bool ConcealmentMuted { get; set; }
        public bool LtcLocked { get; set; }
    }

    /// <summary>One connected peer of a remote connection.</summary>
    public class RemoteConnectionPeerDto
    {
        /// <summary>
        /// Set from the proto's peer address string; the DTO adds no checks of its own.
        /// </summary>
        public string IpAddress { get; set; } = string.Empty;
        public int Port { get; set; }
        public long ConnectedSinceUnixMs { get; set; }
        public long LastPacketReceivedUnixMs { get; set; }
        public long LastPacketSentUnixMs { get; set; }
        public ulong PacketsReceived { get; set; }
        public ulong BytesReceived { get; set; }
        public ulong PacketsSent { get; set; }
        public ulong BytesSent { get; set; }
        /// <summary>
        /// Null when the proto peer carries no SRT statistics message.
        /// </summary>
        public SrtStatisticsDto? SrtStatistics { get; set; }
        public string Security { get; set; } = string.Empty;
    }

    /// <summary>
    /// SRT link statistics in the shapes reported by the proto. Packet counters are signed 64-bit
    /// values, while byte totals are unsigned.
    /// </summary>
    public class SrtStatisticsDto
    {
        public double RttMs { get; set; }
        public double BandwidthMbps { get; set; }
        public double SendRateMbps { get; set; }
        public double ReceiveRateMbps { get; set; }
        /// <summary>
        /// Whole milliseconds, unlike the fractional RttMs above.
        /// </summary>
        public int LatencyMs { get; set; }
        public int ReceiveBufferMs { get; set; }
        public int PacketsInFlight { get; set; }
        public long PacketsSent { get; set; }
        public long PacketsReceived { get; set; }
        public long PacketsRetransmitted { get; set; }
        public long PacketsSendLost { get; set; }
        public long PacketsReceiveLost { get; set; }
        public long PacketsSendDropped { get; set; }
        public long PacketsReceiveDropped { get; set; }
        public long PacketsFecRecovered { get; set; }
        public long PacketsFecUnrecoverable { get; set; }
        public long PacketsUndecrypted { get; set; }
        public ulong BytesSent { get; set; }
        public ulong BytesReceived { get; set; }
        public long ConnectionAgeMs { get; set; }
    }

    /// <summary>
    /// Receiver statistics DTO; mirrors the <see cref="ReceiveStatistics"/> proto.
    /// </summary>
    public class ReceiveStatisticsDto
    {
        /// <summary>
        /// Each counter is copied as-is and compared with nothing else. Lost, late or duplicated
        /// packets are not checked against PacketsReceived.
        /// </summary>
        public ulong PacketsReceived { get; set; }
        public ulong PacketsLost { get; set; }
        public ulong PacketsLate { get; set; }
        public ulong PacketsEarly { get; set; }
        public ulong PacketsDuplicated { get; set; }
        public ulong PacketsReordered { get; set; }
        public ulong Resyncs { get; set; }
        public double MaxLateMs { get; set; }
    }

    public static class RemoteConnectionLiveStatusDtoExtensions
    {
        /// <summary>
        /// Proto message fields may be null, so SrtStatistics and ReceiveStatistics use ?. and come
        /// out null when the message is absent. Scalar fields are copied directly, and proto3
        /// defaults such as 0 or empty strings pass through unchanged.
        /// </summary>
        public static RemoteConnectionLiveStatusDto ToDto(this RemoteConnectionLiveStatus status) => new()
        {
            Status = status.Status,
            Errors = status.Errors.ToList(),
            LastError = status.LastError,
            SampledAtUnixMs = status.SampledAtUnixMs,
            ResolvedInterfaceAddress = status.ResolvedInterfaceAddress,
            Connected = status.Connected,
            ConnectedSinceUnixMs = status.ConnectedSinceUnixMs,
            ConnectCount = status.ConnectCount,
            LastPacketReceivedUnixMs = status.LastPacketReceivedUnixMs,
            LastPacketSentUnixMs = status.LastPacketSentUnixMs,
            PacketsReceived = status.PacketsReceived,
            BytesReceived = status.BytesReceived,
            PacketsSent = status.PacketsSent,
            BytesSent = status.BytesSent,
            PacketsDropped = status.PacketsDropped,
            SendErrors = status.SendErrors,
            UnmatchedPackets = status.UnmatchedPackets,
            RejectedConnectionCount = status.RejectedConnectionCount,
            Multicast = status.Multicast,
            MulticastJoined = status.MulticastJoined,
            ConnectedPeerCount = status.ConnectedPeerCount,
            Peers = status.Peers.Select(p => p.ToDto()).ToList(),
            SrtStatistics = status.SrtStatistics?.ToDto(),
            StreamsSharingPort = status.StreamsSharingPort,
            FilteredSenderPackets = status.FilteredSenderPackets,
            ClockReference = (ValbeLia.Models.Enums.ClockReference)status.ClockReference,
            LatencyMs = status.HasLatencyMs ? status.LatencyMs : null,
            JitterMs = status.HasJitterMs ? status.JitterMs : null,
            ReceiveStatistics = status.ReceiveStatistics?.ToDto(),
            StatisticsResetUnixMs = status.StatisticsResetUnixMs,
            MediaClockOffsetTicks = status.HasMediaClockOffsetTicks ? status.MediaClockOffsetTicks : null,
            MediaClockOffsetUpdates = status.MediaClockOffsetUpdates,
            HeldForCalibration = status.HeldForCalibration,
            PacketsConcealed = status.PacketsConcealed,
            ConcealedThenArrived = status.ConcealedThenArrived,
            ConcealmentFades = status.ConcealmentFades,
            ConcealmentMuted = status.ConcealmentMuted,
            LtcLocked = status.LtcLocked,
        };

        /// <summary>
        /// Maps a single peer, including its SRT statistics when present. The Security string is
        /// copied as-is.
        /// </summary>
        public static RemoteConnectionPeerDto ToDto(this RemoteConnectionPeer peer) => new()
        {
            IpAddress = peer.IpAddress,
            Port = peer.Port,
            ConnectedSinceUnixMs = peer.ConnectedSinceUnixMs,
            LastPacketReceivedUnixMs = peer.LastPacketReceivedUnixMs,
            LastPacketSentUnixMs = peer.LastPacketSentUnixMs,
            PacketsReceived = peer.PacketsReceived,
            BytesReceived = peer.BytesReceived,
            PacketsSent = peer.PacketsSent,
            BytesSent = peer.BytesSent,
            SrtStatistics = peer.SrtStatistics?.ToDto(),
            Security = peer.Security,
        };

        /// <summary>
        /// Copies every SRT statistic field one for one, with no unit conversion. For example, an
        /// RttMs of 12.5 stays 12.5.
        /// </summary>
        public static SrtStatisticsDto ToDto(this SrtStatistics stats) => new()
        {
            RttMs = stats.RttMs,
            BandwidthMbps = stats.BandwidthMbps,
            SendRateMbps = stats.SendRateMbps,
            ReceiveRateMbps = stats.ReceiveRateMbps,
            LatencyMs = stats.LatencyMs,
            ReceiveBufferMs = stats.ReceiveBufferMs,
            PacketsInFlight = stats.PacketsInFlight,
            PacketsSent = stats.PacketsSent,
            PacketsReceived = stats.PacketsReceived,
            PacketsRetransmitted = stats.PacketsRetransmitted,
            PacketsSendLost = stats.PacketsSendLost,
            PacketsReceiveLost = stats.PacketsReceiveLost,
            PacketsSendDropped = stats.PacketsSendDropped,
            PacketsReceiveDropped = stats.PacketsReceiveDropped,
            PacketsFecRecovered = stats.PacketsFecRecovered,
            PacketsFecUnrecoverable = stats.PacketsFecUnrecoverable,
            PacketsUndecrypted = stats.PacketsUndecrypted,
            BytesSent = stats.BytesSent,
            BytesReceived = stats.BytesReceived,
            ConnectionAgeMs = stats.ConnectionAgeMs,
        };

        /// <summary>Mirrors the receiver proto statistics.</summary>
        public static ReceiveStatisticsDto ToDto(this ReceiveStatistics stats) => new()
        {
            PacketsReceived = stats.PacketsReceived,
            PacketsLost = stats.PacketsLost,
            PacketsLate = stats.PacketsLate,
            PacketsEarly = stats.PacketsEarly,
            PacketsDuplicated = stats.PacketsDuplicated,
            PacketsReordered = stats.PacketsReordered,
            Resyncs = stats.Resyncs,
            MaxLateMs = stats.MaxLateMs,
        };
    }
}
