using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Live state of one remote connection. Every current value is from one locked read,
/// so the set is mutually consistent.
/// </summary>
public class RemoteConnectionLiveStatusDto
{
    /// <summary>
    /// The one summary status the UI should show for this connection.
    /// </summary>
    public RemoteConnectionStatus Status { get; set; }

    /// <summary>
    /// Time of the locked read. Compare it with the LastPacket values to get idle time: sampled at
    /// 10 000 with the last receive at 7 500 means 2.5 s without data.
    /// </summary>
    public long SampledAtUnixMs { get; set; }

    public bool Connected { get; set; }
    public long ConnectedSinceUnixMs { get; set; }
    /// <summary>
    /// Counts connections made, so a value above 1 means the link has reconnected.
    /// </summary>
    public uint ConnectCount { get; set; }

    /// <summary>Zero if nothing has arrived yet.</summary>
    public long LastPacketReceivedUnixMs { get; set; }

    /// <summary>Zero if nothing has been sent yet.</summary>
    public long LastPacketSentUnixMs { get; set; }

    public ulong PacketsReceived { get; set; }
    /// <summary>
    /// Divide by PacketsReceived for an average size: 96 000 bytes over 100 packets is 960 bytes
    /// each.
    /// </summary>
    public ulong BytesReceived { get; set; }
    public ulong PacketsSent { get; set; }
    public ulong BytesSent { get; set; }

    /// <summary>Data received after connect, with no module to take it — lost.</summary>
    public ulong PacketsDropped { get; set; }
    public ulong SendErrors { get; set; }

    /// <summary>
    /// Data arriving for a receiver that is no longer installed. Distinct from PacketsDropped.
    /// </summary>
    public ulong UnmatchedPackets { get; set; }

    /// <summary>A second peer that raced to connect while one was already established.</summary>
    public uint RejectedConnectionCount { get; set; }

    public bool Multicast { get; set; }

    /// <summary>False = the membership was refused at setup and is being retried.</summary>
    public bool MulticastJoined { get; set; }

    public uint ConnectedPeerCount { get; set; }
    /// <summary>
    /// Both start empty rather than null.
    /// </summary>
    public string LastError { get; set; } = string.Empty;
    public string ResolvedInterfaceAddress { get; set; } = string.Empty;

    /// <summary>
    /// Errors and Peers start empty, so a connection with neither serializes empty lists, not null.
    /// </summary>
    public List<RemoteConnectionError> Errors { get; set; } = new();
    public List<RemoteConnectionPeerDto> Peers { get; set; } = new();

    // ── SRT ──
    public SrtStatisticsDto? SrtStatistics { get; set; }

    // ── Sharing, redundancy, sender path ──
    public uint StreamsSharingPort { get; set; }

    /// <summary>Zero unless this is a Multicast receiver with SMPTE 2022-7 sender-path separation on.</summary>
    public ulong FilteredSenderPackets { get; set; }

    public ClockReference ClockReference { get; set; }

    // ── Receive cadence (UDP/Multicast only; 0/null where unmetered) ──
    public double? LatencyMs { get; set; }
    public double? JitterMs { get; set; }
    public ReceiveStatisticsDto? ReceiveStatistics { get; set; }
    public long StatisticsResetUnixMs { get; set; }

    /// <summary>Receive capture calibration; absent before the first measurement or off the media path.</summary>
    public long? MediaClockOffsetTicks { get; set; }
    public ulong MediaClockOffsetUpdates { get; set; }
    public ulong HeldForCalibration { get; set; }

    // ── Concealment & sync (media path, PCM) ──
    public ulong PacketsConcealed { get; set; }
    public ulong ConcealedThenArrived { get; set; }
    public ulong ConcealmentFades { get; set; }
    public bool ConcealmentMuted { get; set; }
    public bool LtcLocked { get; set; }

    // ── Stream encryption (media path) ──
    public StreamEncryption Encryption { get; set; }
    public bool EncryptionKeyed { get; set; }
    public ulong PacketsUnkeyed { get; set; }
    public ulong PacketsUndecryptable { get; set; }

    // ── Redundancy legs (media path, multicast TS/RTP) ──
    public ReceiveStatisticsDto? CombinedReceiveStatistics { get; set; }
    public uint RedundantLegs { get; set; }
}

/// <summary>
/// One connected peer. Its counters cover that peer alone; the connection-level totals sit on
/// RemoteConnectionLiveStatusDto.
/// </summary>
public class RemoteConnectionPeerDto
{
    public string IpAddress { get; set; } = string.Empty;
    public int Port { get; set; }
    public long ConnectedSinceUnixMs { get; set; }
    public long LastPacketReceivedUnixMs { get; set; }
    public long LastPacketSentUnixMs { get; set; }
    public ulong PacketsReceived { get; set; }
    public ulong BytesReceived { get; set; }
    public ulong PacketsSent { get; set; }
    public ulong BytesSent { get; set; }

    public string Security { get; set; } = string.Empty;
    public SrtStatisticsDto? SrtStatistics { get; set; }
}

/// <summary>
/// SRT statistics for one connection or peer.
/// </summary>
public class SrtStatisticsDto
{
    /// <summary>
    /// Rates are in megabits per second, so 1.5 means 1 500 000 bits/s. Packet counters here are
    /// signed long, unlike the unsigned byte counters.
    /// </summary>
    public double RttMs { get; set; }
    public double BandwidthMbps { get; set; }
    public double SendRateMbps { get; set; }
    public double ReceiveRateMbps { get; set; }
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
/// Receive-side RTP cadence for one connection, for a monitoring screen.
/// </summary>
public class ReceiveStatisticsDto
{
    /// <summary>
    /// Loss rate example: 5 lost beside 995 received is 5 of 1 000 expected, or 0.5 %.
    /// </summary>
    public ulong PacketsReceived { get; set; }

    /// <summary>Missing sequence numbers.</summary>
    public ulong PacketsLost { get; set; }

    /// <summary>Past their playout deadline.</summary>
    public ulong PacketsLate { get; set; }
    public ulong PacketsEarly { get; set; }
    public ulong PacketsDuplicated { get; set; }
    public ulong PacketsReordered { get; set; }

    /// <summary>Source clock ↔ local clock re-established.</summary>
    public ulong Resyncs { get; set; }
    public double MaxLateMs { get; set; }
}
