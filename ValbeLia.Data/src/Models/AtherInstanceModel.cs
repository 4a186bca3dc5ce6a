using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// Persisted settings for one networked audio instance. It covers addressing, timing, ports,
/// logging, NMOS and gRPC security, plus its child interfaces, devices and network-configuration
/// links.
/// </summary>
public class AtherInstanceModel
{
    /// <summary>
    /// JsonRequired means the property must appear in incoming JSON, but its value may still be
    /// null, for example for a row not yet saved.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }
    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }
    /// <summary>
    /// The gRPC URI of the Core server that serves this instance, e.g.
    /// "http://203.0.113.10:50051". The Admin tier records this at
    /// setup-apply time from the configured gRPC port and the
    /// primary network interface IP. **This is the sole source of truth
    /// at runtime** for "where is this instance's gRPC server" — the
    /// generated `ather-instance-N.json` and CLI handoff files bake the
    /// same URI in at apply time, but if either becomes stale (e.g. the
    /// instance is re-IP'd, or its config file is hand-edited), the Admin
    /// tier is the place to fix it. Re-Apply to refresh the generated
    /// files after editing this value.
    ///
    /// Format: a valid absolute URI with an explicit scheme of "http" or
    /// "https" — gRPC-over-HTTP/2 only, no ws/wss/raw tcp. Port is
    /// mandatory and must be 1-65535.
    /// </summary>
    [Required]
    [MaxLength(200)]
    public required string GrpcUri { get; set; } = "http://localhost:50051";
    public int? MeshCoreId { get; set; }
    /// <summary>
    /// Cached result of the most recent successful STUN binding request,
    /// e.g. "203.0.113.42". Populated by GetPublicIpAddress /
    /// GetPublicIpAddressForConfig and persisted alongside
    /// PublicIpRetrievedAt the same way the mesh agent publishes state
    /// via Proxy (the gRPC PublicIp field on AtherInstanceProviderRpcProfile
    /// is a easy in-memory echo; this column is the durable cache the
    /// next query can return without re-running STUN). NULL until first
    /// successful lookup; never wiped by a failed lookup, so the cache
    /// keeps the last known-good value across transient STUN failures.
    /// MaxLength(45) matches the rest of the model's IP-address columns
    /// (covers full IPv6 textual form).
    /// </summary>
    [MaxLength(45)]
    public string? PublicIpAddress { get; set; }
    /// <summary>
    /// Timestamp (UTC) of the moment PublicIpAddress was last fetched
    /// successfully. NULL when PublicIpAddress is NULL. The next
    /// query-time refetch treats a value in the future or older than
    /// PublicIpCacheTtl.Value.TotalSeconds as needing a fresh STUN
    /// binding; inside the window the cached value is returned
    /// directly without contacting any STUN server. Always populated
    /// in UTC so the comparison in GetPublicIpAddressForConfig is
    /// host-TZ-independent.
    /// </summary>
    public DateTimeOffset? PublicIpRetrievedAt { get; set; }
    [Required]
    [MaxLength(100)]
    public required string PtpInterfaceAddress { get; set; }
    [Required]
    [MaxLength(100)]
    public required string AudioInterfaceAddress { get; set; }
    /// <summary>
    /// The required modifier makes every object initializer set this, so the "= 0" initializer is
    /// overwritten on normal construction.
    /// </summary>
    [Required]
    public required int PtpDomain { get; set; } = 0;
    [Required]
    public required int SyncInterval { get; set; } = 0;
    [Required]
    public required int AudioRecordingLength { get; set; }
    [Required]
    [MaxLength(200)]
    public required string AudioRecordingFilePathTemplate { get; set; }
    [Required]
    public required InstanceType InstanceType { get; set; }
    /// <summary>
    /// Defaults to 8 (ather.toml MulticastTtl default). Range 1-255.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(8)]
    public required int MulticastTtl { get; set; }
    /// <summary>
    /// Defaults to false (ather.toml IgnoreMasterClock default).
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(false)]
    public required bool IgnoreMasterClock { get; set; } = false;
    //Fixed port allowed for the RPC instance clients to use - anything over this we just run on a RR. First port is RPC, next is WS, then HTTP
    [Required]
    [System.ComponentModel.DefaultValue(50051)]
    public required int RpcPort { get; set; }
    /// <summary>
    /// The DefaultValue attributes here and on the neighbouring ports are only metadata for
    /// serializers and tooling. They never assign the value, so an unset int stays 0.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(50052)]
    public required int WsPort { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(50053)]
    public required int HttpPort { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(50054)]
    public required int WebRtcUdpPort { get; set; }
    /// <summary>
    /// This has the required modifier but no [Required] attribute. Callers must set it at compile
    /// time, but annotation validation accepts a null or empty value.
    /// </summary>
    [MaxLength(100)]
    public required string LogFile { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(1)]
    public required int LogLevel { get; set; }
    [Required]
    [MaxLength(100)]
    public required string AudioProvider { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(100)]
    public required int AudioDriftPackets { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(10)]
    public required int InboundJitterMs { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(10)]
    public required int OutboundJitterMs { get; set; }
    /// <summary>
    /// The DefaultValue here is metadata only. Without [Required], a null or empty address passes
    /// annotation validation.
    /// </summary>
    [MaxLength(200)]
    [System.ComponentModel.DefaultValue("239.255.255.255")]
    public required string SdpAddress { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(9875)]
    public required int SdpPort { get; set; }
    /// <summary>
    /// Nullable, so null means not set rather than false.
    /// </summary>
    public bool? PersistConfiguration { get; set; }
    public int? SipPort { get; set; }
    [MaxLength(1000)]
    public string? FeatureOverrides { get; set; }
    [System.ComponentModel.DefaultValue(false)]
    public bool NmosEnabled { get; set; }
    [System.ComponentModel.DefaultValue(false)]
    public bool NmosUseTls { get; set; }
    [System.ComponentModel.DefaultValue(false)]
    public bool NmosAuthRequired { get; set; }
    /// <summary>
    /// The secret is never written to JSON. Clients learn whether one exists only through
    /// NmosAuthSecretConfigured.
    /// </summary>
    [JsonIgnore]
    [MaxLength(1000)]
    public string? NmosAuthSecret { get; set; }
    /// <summary>
    /// This is computed and not stored. It still serializes, so the UI can show "configured"
    /// without ever receiving the secret. An empty string counts as not configured.
    /// </summary>
    [NotMapped]
    public bool NmosAuthSecretConfigured => !string.IsNullOrEmpty(NmosAuthSecret);
    /// <summary>
    /// Kept out of JSON output and input, so a round-trip through the API cannot set or overwrite
    /// the certificate.
    /// </summary>
    [JsonIgnore]
    [MaxLength(32000)]
    public string? TlsCaCertificatePem { get; set; }
    /// <summary>
    /// Also JsonIgnore, so clients cannot switch gRPC TLS state through a JSON payload.
    /// </summary>
    [JsonIgnore]
    public bool GrpcTlsActive { get; set; }
    /// <summary>
    /// The key and its id are excluded from JSON. Only the derived GrpcApiKeyConfigured flag
    /// reaches clients.
    /// </summary>
    [JsonIgnore]
    [MaxLength(1000)]
    public string? GrpcApiKey { get; set; }
    [JsonIgnore]
    [MaxLength(100)]
    public string? GrpcApiKeyId { get; set; }
    /// <summary>
    /// This is true only for a non-null, non-empty key. It is computed per read and not stored.
    /// </summary>
    [NotMapped]
    public bool GrpcApiKeyConfigured => !string.IsNullOrEmpty(GrpcApiKey);
    /// <summary>
    /// Null means no certificate authority is linked to this instance.
    /// </summary>
    public long? CertificateAuthorityId { get; set; }
    [System.ComponentModel.DefaultValue(false)]
    public bool NmosControllerEnabled { get; set; }
    /// <summary>
    /// Up to 50 characters. Null means no version has been acknowledged yet.
    /// </summary>
    [MaxLength(50)]
    public string? AcknowledgedCoreVersion { get; set; }
    [MaxLength(50)]
    public string? AcknowledgedAdminVersion { get; set; }
    //Retained as in EF Core as PostgreSQL-style references can otherwise become stale (orphaned)
    public ICollection<AtherInstanceAudioNetworkConfigurationModel> AudioNetworkConfigurations { get; set; } = null!;
    //Network interfaces available on this instance
    public ICollection<AtherInstanceNetworkInterfaceModel> NetworkInterfaces { get; set; } = null!;
    //Input (capture) audio devices available on this instance
    public ICollection<AtherInstanceInputAudioDeviceModel> InputAudioDevices { get; set; } = null!;
    //Output (playback) audio devices available on this instance
    public ICollection<AtherInstanceOutputAudioDeviceModel> OutputAudioDevices { get; set; } = null!;
    // Scheduler port pool in the Core-side range that's actually allocatable to panels
    // (RPC / WS / HTTP). This is the "user" port range — the scheduler hands out one
    // port from this range per panel for whichever extra service was asked for
    // (RPC, WebSocket, or HTTP). Checked against the gRPC listening port at create
    // time, but there's no mechanical reason the two ranges are the same, so they can live apart.
    // Defaults match NetworkPortScheduler.DefaultStartIndex / DefaultEndIndex
    // (42000-43999 — all IANA-unassigned ephemeral range), NOT the gRPC listening default.
    [Required]
    [System.ComponentModel.DefaultValue(42000)]
    public int SchedulerPortRangeStart { get; set; } = 42000;
    /// <summary>
    /// Nothing in the model checks that Start is at most End, or that the pair avoids RpcPort,
    /// WsPort, HttpPort or the NMOS ports.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(43999)]
    public int SchedulerPortRangeEnd { get; set; } = 43999;
    // Admin-UI display copies of the instance-level timing settings that
    // physically live in the Core's AtherNmosConfiguration singleton
    // (AtherNmosConfigurationModel on the Core side) and reach the instance
    // via gRPC. These columns mirror that singleton so Eff / Req / etc.
    // all show correctly in the Admin Core config edit card without an
    // extra round-trip; the gRPC layer keeps them in sync at apply time.
    //
    // PlayoutDelayMs — receiver-side relative PTS offset (ms) applied to
    //   every RTP packet at ingest, in microseconds of effective delay
    //   (milliseconds in the API). When PlayoutDelayAuto is false the value
    //   is used directly; when true it is overridden by the measured cluster
    //   latency and clamped to the configured min/max range. Either way the
    //   instance applies #c + PlayoutDelayMs to every packet at
    //   send/forward time — full-scale hardening on streams to remote
    //   instances, Core, and ADVANCE panels alike — where #c is the
    //   per-packet RTP timestamp assigned at ingest. STUN traverses the
    //   constant shifted timeline (RFC 3550 §5.1) without re-stretching
    //   it, so this offset survives NAT cleanly. The Core supports a
    //   range so multiple remotes at different distances from the Core
    //   can each get a sane playout delay. Default 18 ms — must stay in
    //   sync with the Core's fallback (NmosService.TryGetPlayoutDelayMicroseconds:
    //   microseconds if > 0, else milliseconds, clamped to 8–50 ms).
    //   Sane range: 18–50 ms.
    [System.ComponentModel.DefaultValue(18)]
    public int PlayoutDelayMs { get; set; } = 18;
    // When true the Core measures the cluster-wide audio latency (max one-way
    // trip across all Athers: Max1wayLatencyMs from tracked STUN connection
    // metrics) and uses that as the playout delay — the right mode for
    // sub-10 ms intra-mesh-cluster links. The measured value is clamped to
    // [PlayoutDelayMs min, PlayoutDelayMs max] so a transient spike can never
    // push the delay past 50 ms. The manual value alone applies when false
    // (e.g. an oversized range covering multiple remote sites). Default off.
    [System.ComponentModel.DefaultValue(false)]
    public bool PlayoutDelayAuto { get; set; } = false;
    /// <summary>
    /// This defaults to the same 18 ms as PlayoutDelayMs. The model keeps no rule linking the two
    /// values.
    /// </summary>
    [System.ComponentModel.DefaultValue(18)]
    public int ForwardingLeadMs { get; set; } = 18;
    //How far off (ms) can NOW be at the 200 ms boundary the early current-valid window reshuffle band before the core needs to actually resync? 
    [System.ComponentModel.DefaultValue(20)]
    public int ResyncThresholdMs { get; set; } = 20;
    //Early current-POTC window sent to the ADVANCE panel.
    [System.ComponentModel.DefaultValue(40)]
    public int EarlyWindowMs { get; set; } = 40;
    /// <summary>
    /// Admin-pushed silverfish.toml port for LATEST NMOS HTTP dispatch.
    /// Defaults to the rebuilt Ather instance default (50054).
    /// Advisory in core.dat, but the dat ports are selected into toml.
    /// </summary>
    [System.ComponentModel.DefaultValue(50054)]
    public int NmosPort { get; set; } = 50054;
    /// <summary>
    /// Admin-pushed nmos_events_port in the serialized BelbeRa toml
    /// block. Defaults to the rebuilt Ather instance default (50055).
    /// </summary>
    [System.ComponentModel.DefaultValue(50055)]
    public int NmosEventsPort { get; set; } = 50055;
    /// <summary>
    /// TCP port for the core's NMOS IS-05/IS-07 controller API
    /// (/api_controller/... + IS-07 WebSocket). See the controller design spec.
    /// Core-level setting, distributed to every instance via an announce message
    /// so the init cluster's controller config can report it. Default 5001.
    /// </summary>
    [System.ComponentModel.DefaultValue(5001)]
    public int NmosControllerFacadePort { get; set; } = 5001;
}
/// <summary>
/// Admin-configurable per-instance network interface entry.
/// Replaces the hardcoded sequential eth0/eth1/... naming and the hardcoded 192.168.0.50+index
/// subnet defaults in the old AtherInstanceInitializeModel.GetInitializeString().
/// </summary>
public class AtherInstanceNetworkInterfaceModel
{
    /// <summary>
    /// Id is nullable and JsonRequired, so the JSON must carry it even when it is null.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }
    /// <summary>
    /// This is the foreign key to the owning instance. The AtherInstance navigation is JsonIgnore,
    /// so serializing an instance with its interfaces does not loop back to the instance.
    /// </summary>
    [Required]
    public required long AtherInstanceModelId { get; set; }                             // FK → AtherInstanceModel
    /// <summary>OS-level interface name/identifier (e.g. eth0, ens3). Optional — stored for record-keeping and future use.</summary>
    [MaxLength(100)]
    public string? InterfaceName { get; set; }
    /// <summary>IP address to assign to this interface (admin-configured, e.g. 203.0.113.11).</summary>
    [Required]
    [MaxLength(100)]
    public required string IpAddress { get; set; } = string.Empty;
    //Navigation
    [JsonIgnore]
    public AtherInstanceModel AtherInstance { get; set; } = null!;
}
/// <summary>
/// Admin-configurable per-instance input (capture) audio device entry.
/// </summary>
public class AtherInstanceInputAudioDeviceModel : IAtherInstanceAudioDevice
{
    /// <summary>
    /// This has the same shape as the output device model. Both implement
    /// IAtherInstanceAudioDevice, so shared code can treat them alike.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }
    [Required]
    public required long AtherInstanceModelId { get; set; }                             // FK → AtherInstanceModel
    [Required]
    [MaxLength(500)]
    public required string Name { get; set; } = string.Empty;
    /// <summary>
    /// This is a device identifier reported by the instance, kept separately from the database Id.
    /// </summary>
    [Required]
    public required int DeviceId { get; set; }
    /// <summary>
    /// The channel counts and default flags are not required and start at 0 or false.
    /// </summary>
    public int OutputChannels { get; set; }
    public int InputChannels { get; set; }
    public int DuplexChannels { get; set; }
    public bool IsDefaultOutput { get; set; }
    public bool IsDefaultInput { get; set; }
    // JSON array of supported sample rates, e.g. "44100,48000,96000"
    [MaxLength(2000)]
    public string? SampleRatesJson { get; set; }
    public int CurrentSampleRate { get; set; }
    public int PreferredSampleRate { get; set; }
    /// <summary>
    /// Stored as long so the whole reported format value fits without truncation.
    /// </summary>
    public long NativeFormats { get; set; }
    //Navigation
    [JsonIgnore]
    public AtherInstanceModel AtherInstance { get; set; } = null!;
}
/// <summary>
/// Admin-configurable per-instance output (playback) audio device entry.
/// </summary>
public class AtherInstanceOutputAudioDeviceModel : IAtherInstanceAudioDevice
{
    /// <summary>
    /// This mirrors the input device model field for field. Only the collection it belongs to on
    /// the instance differs.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }
    [Required]
    public required long AtherInstanceModelId { get; set; }                             // FK → AtherInstanceModel
    [Required]
    [MaxLength(500)]
    public required string Name { get; set; } = string.Empty;
    [Required]
    public required int DeviceId { get; set; }
    public int OutputChannels { get; set; }
    public int InputChannels { get; set; }
    public int DuplexChannels { get; set; }
    public bool IsDefaultOutput { get; set; }
    public bool IsDefaultInput { get; set; }
    // JSON array of supported sample rates, e.g. "44100,48000,96000"
    [MaxLength(2000)]
    public string? SampleRatesJson { get; set; }
    public int CurrentSampleRate { get; set; }
    public int PreferredSampleRate { get; set; }
    public long NativeFormats { get; set; }
    //Navigation
    [JsonIgnore]
    public AtherInstanceModel AtherInstance { get; set; } = null!;
}
