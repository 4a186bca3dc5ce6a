using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// Raw bidirectional packet-forwarding stream. Receives UDP (or TCP) RTP at a
/// fixed local port and forwards each packet, byte-for-byte, to one or more
/// destinations. No protocol state, codec, or buffering.
/// </summary>
public class PacketForwardingStreamModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    // ── Wire identity ────────────────────────────────────────────────────────

    /// <summary>
    /// RTP SSRC of the stream.
    /// For Session kind: used to construct port = 57000 + (SessionId % 2000).
    /// For Audio / VideoRtp kind: unused for port construction (port is explicit) but
    /// carried over the wire and used to unlock feature keys (modular video).
    /// </summary>
    [Required]
    public required uint SessionId { get; set; }

    /// <summary>
    /// Classifies the stream so the receive loop can choose where to escalate
    /// lag/jitter warnings. Defaults to <see cref="PacketForwardingKind.Audio"/>
    /// for backward compatibility with existing persisted rows that predate this
    /// field (they were all ACR audio bidirectional streams).
    /// </summary>
    public PacketForwardingKind Kind { get; set; } = PacketForwardingKind.Audio;

    /// <summary>
    /// Source address this stream listens from. Single IP — no ranges. Matches
    /// the shape of <see cref="SipAccountModel.AllowList"/> enforcement for the
    /// UDP datagram source endpoint (or TCP <c>RemoteEndPoint.Address</c> on
    /// accept), so a stream cannot forward packets from sources outside its
    /// declared <see cref="SourceIpAddress"/> + <see cref="SourcePort"/>.
    /// IPv4 and IPv6 literals are both accepted; the D4 receive pipeline now
    /// supports dual-stack addressing in both directions, so the
    /// <c>PacketForwardingStreamConfigurator</c> validator also accepts
    /// <c>"::"</c> — binding to the dual-stack IPv6 wildcard, which
    /// <see cref="PacketForwardingReceiveUdp"/> and
    /// <see cref="PacketForwardingReceiveTcp"/> translate 1:1 into
    /// <c>IPAddress.IPv6Any</c> (AF_INET6 socket with DualMode=true),
    /// accepting IPv4 and IPv6 sources alike. <c>"0.0.0.0"</c> is rejected
    /// at the API boundary to disambiguate intent: users who mean "any v4
    /// source" must now uniformly use the dual-stack <c>"::"</c> form.
    /// </summary>
    [Required]
    [MaxLength(100)]
    public required string SourceIpAddress { get; set; } = string.Empty;

    /// <summary>
    /// Local UDP port the delegate binds to for this stream. Used only for
    /// <see cref="PacketForwardingKind.Audio"/> and
    /// <see cref="PacketForwardingKind.VideoRtp"/> kinds, where the port is
    /// not derived from <see cref="SessionId"/>. For bidirectional audio streams,
    /// this is the wire-side source port of the remote ACR that peers /
    /// endpoints stream into; the stream may also be pushed out from the local
    /// bind by positing a <c>StreamRoutingOutgoingStreamModel</c> with the
    /// same <see cref="SessionId"/>.
    /// </summary>
    [Required]
    public required int SourcePort { get; set; }

    /// <summary>Operator-facing name of this forwarding stream.</summary>
    [Required]
    [MaxLength(200)]
    public required string StreamName { get; set; } = string.Empty;

    /// <summary>
    /// Optional explicit local bind address. When null the delegate binds to the
    /// wildcard address (<c>0.0.0.0</c>) and accepts datagrams on any local interface.
    /// </summary>
    [MaxLength(100)]
    public string? DestinationInterfaceAddress { get; set; }

    // ── Routing ──────────────────────────────────────────────────────────────

    /// <summary>
    /// Transport protocol the delegate uses for receiving the stream's media on
    /// its <see cref="SourcePort"/> bind and for pushing outbound to each destination.
    /// Set to <c>"RtpOverTcp"</c> (or
    /// <c>"RtpOverTcpMplex"</c>) on audio and video forwarding rows that need
    /// RFC 4571 TCP framing, where the sender is a TCP-connected RTP source
    /// (e.g., mobile clients pushing RTP/MP2T over TCP — #1674). The
    /// parallel SRT row, MPEG-TS broadcast, RIST, NDI, and FDT object-carousel
    /// inbound paths keep using UDP because the sender never opens a TCP
    /// connection for those transports — only the local listener does.
    /// Hardware forwarding settings carry no transport field and always run over UDP.
    /// </summary>
    [MaxLength(20)]
    public string? TransportProtocol { get; set; }

    /// <summary>
    /// Connection-model role of this forwarding stream: <c>"Server"</c> (Bind +
    /// accept, the historical default) or <c>"Client"</c> (each
    /// <see cref="DestinationAddresses"/> row dials out). RTP-bearing
    /// <see cref="Kind"/>s (audio, VideoRtp, VideoRtpMultiplex etc.) honour the
    /// value; the persisted default for legacy rows is <c>"Server"</c> and
    /// <see cref="TcpRoleValues.Validate"/> rejects null / unknown values
    /// before an instance can start. The value is mirrored to the delegate
    /// via the <c>TcpRole=</c> wire-event tag so receivers on
    /// <c>PacketForwardingReceiveTcp</c> can pick accept (Server) vs.
    /// connect-out (Client) per stream.
    /// </summary>
    [MaxLength(20)]
    public string? TcpRole { get; set; }

    /// <summary>
    /// SRT connection-mode settings serialized as JSON. Mirrors
    /// <c>SessionConfiguration.SrtSettingsJson</c> (1000 chars / module-validated).
    /// Only meaningful when <see cref="TransportProtocol"/> is <c>Srt</c>,
    /// <c>SrtMpegTs</c>, or <c>SrtRealtime</c>; ignored otherwise. Form-encoded
    /// variants (<c>SrtProtocol=caller;SrtThreading=true</c>) are accepted by the
    /// delegate for Vanilla/OpenSRT senders that don't speak the JSON shape.
    /// </summary>
    [JsonConverter(typeof(RedactedSrtJsonConverter))]
    [MaxLength(2000)]
    public string? SrtSettingsJson { get; set; }

    // ── Security and advanced transport fields ────────────────────────────────

    /// <summary>
    /// TLS or SRT security configuration serialized as JSON. The receive loop
    /// authenticates inbound packets against the policy in this blob; each
    /// <see cref="PacketForwardingDestinationAddressModel"/> may carry its own
    /// outbound <see cref="PacketForwardingDestinationAddressModel.SecurityJson"/> blob.
    /// Unlike <see cref="SrtSettingsJson"/> / the RIST, NDI, serial, and UDP-unicast
    /// attached-settings blobs, there is no authenticated runtime HTTP reader in the
    /// current module, so POST, PUT, and GET responses redact this whole blob on the
    /// converter-admitted response DTO (#776 C4 / #1149) while database rows and
    /// delegate handoff payloads remain unchanged.
    /// </summary>
    [JsonConverter(typeof(RedactedSecurityJsonConverter))]
    [MaxLength(4000)]
    public string? SecurityJson { get; set; }

    /// <summary>Multicast sender source address (IPv4 or IPv6 literal); null for unicast streams.</summary>
    [MaxLength(45)]
    public string? MulticastSenderIp { get; set; }

    /// <summary>
    /// Media transport encapsulation. <c>"Raw"</c>: RTP carried directly in UDP.
    /// <c>"Avb"</c>: RTP carried over IEEE 1722 AVTP (IP-embedded AVB profile).
    /// Null is treated as <c>"Raw"</c> for backward compatibility.
    /// </summary>
    [MaxLength(20)]
    public string? MediaTransport { get; set; }

    /// <summary>
    /// AVB / 1722 AVTP settings serialized as JSON.
    /// See <c>SessionConfiguration.AvbSettingsJson</c> for the field schema.
    /// </summary>
    [MaxLength(1000)]
    public string? AvbSettingsJson { get; set; }

    /// <summary>
    /// PTP / gPTP clock reference used by a stream sends for timestamp generation.
    /// </summary>
    public ClockReference ClockReference { get; set; }

    /// <summary>
    /// Send the stream's RTP timestamps from the media clock advanced by the referenced
    /// RTP-capable instance: per packet,
    /// <c>PacketTime * ClockRate</c> instead of wall-clock time — for clock-recovering
    /// receivers (e.g. Dante Via).
    /// </summary>
    public bool UpdateMediaClockOnSend { get; set; }

    /// <summary>
    /// Maximum allowed delivery-time offset in milliseconds between any two active
    /// delivery legs of this stream (fan-out skew bound, SMPTE ST 2110-10 / AMWA NMOS).
    /// 0 disables checking.
    /// </summary>
    [Required]
    public required int JitterMilliseconds { get; set; }

    // ── SDES RTP header extension identity ───────────────────────────────────

    /// <summary>
    /// JSON-serialized SDES identity bytes carried in RTP header extensions.
    /// </summary>
    [MaxLength(500)]
    public string? IdBytesJson { get; set; }

    /// <summary>
    /// Nominal PCM sample rate for the stream. Required for audio; rejected for Session.
    /// </summary>
    public int? SampleRate { get; set; }

    /// <summary>
    /// Nominal packet time in microseconds. Required for audio; rejected for Session.
    /// </summary>
    public int? PacketTimeMicroseconds { get; set; }

    /// <summary>
    /// Number of channels carried by the stream. Required for audio; rejected for
    /// Session.
    /// </summary>
    public int NumberOfChannels { get; set; }

    // ── Video RTP fields ──────────────────────────────────────────────────────

    /// <summary>
    /// RTP media kind for inbound RFC 4855 media. Null means the default video codec.
    /// </summary>
    [MaxLength(20)]
    public string? ReceiveVideoCodec { get; set; }

    /// <summary>
    /// RTP media kind for outbound RFC 4855 media fan-out. Null means passthrough / default.
    /// </summary>
    [MaxLength(20)]
    public string? SendVideoCodec { get; set; }

    /// <summary>
    /// Inbound media-format descriptor JSON. Mirrors <c>ReceiveNdiFormatJson</c>
    /// for RFC 4855 instances. Persisted but currently unused by the stream receiver.
    /// </summary>
    [MaxLength(1000)]
    public string? ReceiveVideoFormatJson { get; set; }

    /// <summary>
    /// Outbound media-format descriptor JSON. Mirrors <c>SendNdiFormatJson</c> for
    /// RFC 4855 instances. Applied to <c>PacketForwardingSend</c> for outbound encoding.
    /// </summary>
    [MaxLength(1000)]
    public string? SendVideoFormatJson { get; set; }

    /// <summary>Parent instance FK.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>Per-stream enable switch.</summary>
    public bool Enabled { get; set; } = true;

    /// <summary>Mirrors the parent instance's license-enforcement state.</summary>
    public bool DisabledByLicense { get; set; }

    // ── PLC (packet-loss concealment) ─────────────────────────────────────────

    /// <summary>
    /// When true, the delegate instantiates a PCM audio codec and runs PLC on gap
    /// detection: packet-loss concealment before FadeAfterLostPackets, silence after. When false,
    /// <see cref="PacketForwardingDestinationAddressModel.ReplacementSilenceTagsJson"/> is ignored.
    /// </summary>
    public bool PlcEnabled { get; set; }

    /// <summary>Codec name for the PLC PCM engine (e.g. "L24", "PCMU"). Required when PlcEnabled.</summary>
    [MaxLength(20)]
    public string? PlcCodec { get; set; }

    /// <summary>Channel count for the PLC codec instance.</summary>
    public int PlcNumberOfChannels { get; set; }

    /// <summary>
    /// When true, the receive loop detects LTC in a named channel and feeds
    /// decoded timecode ticks to the PLC coordinator alongside the 32-bit RTP
    /// timestamp TickMonitor. Provides a fallback gap detector when seqnum drop
    /// is not available (e.g. TCP streams).
    /// </summary>
    public bool PlcLtcEnabled { get; set; }

    /// <summary>
    /// Channel index carrying LTC on this stream.
    /// Ignored when PlcLtcEnabled is false.
    /// </summary>
    public int PlcLtcChannel { get; set; }

    /// <summary>
    /// The number of packet intervals after which audio output starts fading to
    /// silence when the link goes down. Matches <c>LinkLostPacketIntervals</c>
    /// in <see cref="PacketForwardingLinkMonitor"/>. Default 4.
    /// </summary>
    public int PlcFadeAfterLostPackets { get; set; } = 4;

    /// <summary>
    /// When a gap is detected, play the last N gap packets from the resync buffer
    /// at the detection point before switching to PLC for remaining gap.
    /// Sliding window: if gap > N, only the last N packets of the gap are played;
    /// if gap ≤ N, all gap packets are played then the last N resync packets.
    /// Default 8.
    /// </summary>
    public int PlcRestoreAfterPackets { get; set; } = 8;

    /// <summary>
    /// Crossfade duration (ms) when transitioning from silence/PLC back to real
    /// audio on link recovery. Default 20 ms. Also applies when replacement data
    /// entry runs out and the stream resumes.
    /// </summary>
    public int PlcFadeMilliseconds { get; set; } = 20;

    // ── Destinations ─────────────────────────────────────────────────────────

    /// <summary>
    /// Per-destination addresses this stream forwards packets to. Populated
    /// from the <c>Forward</c> array of the PACKET_FORWARDING_STREAMS config blob;
    /// each entry carries a port plus an optional destination interface.
    /// </summary>
    public ICollection<PacketForwardingDestinationAddressModel>? DestinationAddresses { get; set; }

    /// <summary>
    /// Unix milliseconds when this row was first committed by the Configurator. Zero means
    /// the row has not yet been persisted. Used by the post-RX-door TTL sweep to draw a clean
    /// "added a while ago" baseline independent of the activation gate's per-source marker.
    /// </summary>
    public long ProvisionedAt { get; set; }
}
