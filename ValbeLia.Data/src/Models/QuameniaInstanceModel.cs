/*
 * Holds the stored settings of one managed audio engine instance: addresses, clock, recording,
 * ports, logging, audio timing, gPTP, session announcement, NMOS, the scheduler and the gRPC
 * connection used to reach it. DefaultValue attributes only describe defaults to metadata readers;
 * property initializers set the values a new object actually gets. Every creator must set the
 * properties marked required. JsonIgnore keeps secrets such as the NMOS auth secret and the gRPC
 * API key out of JSON, while the NotMapped flags NmosAuthSecretConfigured and GrpcApiKeyConfigured
 * show only whether they are set. The collections link the instance to its audio network
 * configuration assignments, its network interfaces and its reported audio devices.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// An audio engine instance managed by the admin service, with its network, clock, port and connection settings.
/// </summary>
public class AtherInstanceModel
{
    /// <summary>
    /// JsonRequired makes the property mandatory in incoming JSON, but long? still lets its value
    /// be null.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }

    public int? MeshCoreId { get; set; }

    // ---- public IP ----

    [MaxLength(45)]
    public string? PublicIpAddress { get; set; }

    /// <summary>When <see cref="PublicIpAddress"/> was recorded.</summary>
    public DateTimeOffset? PublicIpRetrievedAt { get; set; }

    /// <summary>The cloud platform the instance runs on, or null when unknown.</summary>
    [MaxLength(20)]
    public string? CloudPlatform { get; set; }

    [Required]
    [MaxLength(100)]
    public required string PtpInterfaceAddress { get; set; }

    [Required]
    [MaxLength(100)]
    public required string AudioInterfaceAddress { get; set; }

    // ---- config bundle ------------------------------------------------------------------------

    [Required]
    public required int PtpDomain { get; set; }

    [Required]
    public required int SyncInterval { get; set; }

    // ---- recordings ----

    [Required]
    public required int AudioRecordingLength { get; set; }

    [Required]
    [MaxLength(200)]
    public required string AudioRecordingFilePathTemplate { get; set; }

    [Required]
    public required Enums.InstanceType InstanceType { get; set; }

    /// <summary>
    /// DefaultValue(8) is metadata only: because the property is required, each creator supplies a
    /// value, and 8 is not applied automatically.
    /// </summary>
    [Required]
    [DefaultValue(8)]
    public required int MulticastTtl { get; set; }

    // ---- ports ----

    [Required]
    [DefaultValue(50051)]
    public required int RpcPort { get; set; }

    /// <summary>
    /// The default ports run consecutively from 50051 (RPC) to 50054 (WebRTC UDP), and the RPC
    /// default matches the port in the GrpcUri default.
    /// </summary>
    [Required]
    [DefaultValue(50052)]
    public required int WsPort { get; set; }

    [Required]
    [DefaultValue(50053)]
    public required int HttpPort { get; set; }

    [Required]
    [DefaultValue(50054)]
    public required int WebRtcUdpPort { get; set; }

    // ---- cross-cutting ------------------------------------------------------------------------

    [MaxLength(100)]
    public required string LogFile { get; set; }

    [Required]
    [DefaultValue(1)]
    public required int LogLevel { get; set; }

    [Required]
    [DefaultValue(false)]
    public required bool IgnoreMasterClock { get; set; }

    // ---- audio ----

    [Required]
    [MaxLength(100)]
    public required string AudioProvider { get; set; }

    [Required]
    [DefaultValue(100)]
    public required int AudioDriftPackets { get; set; }

    /// <summary>Inbound jitter buffer length in ms.</summary>
    [Required]
    [DefaultValue(10)]
    public required int InboundJitterMs { get; set; }

    /// <summary>Outbound jitter buffer length in ms.</summary>
    [Required]
    [DefaultValue(10)]
    public required int OutboundJitterMs { get; set; }

    [DefaultValue(false)]
    public bool PlayoutDelayAuto { get; set; }

    // ---- gptp ----

    [MaxLength(100)]
    public string? AvbInterfaceName { get; set; }

    [DefaultValue(false)]
    public bool GptpEnabled { get; set; }

    [DefaultValue(0)]
    public int GptpDomain { get; set; }

    /// <summary>
    /// The initializer sets 255 on new objects, matching the DefaultValue metadata; unlike the
    /// required ports, callers do not have to supply these values.
    /// </summary>
    [DefaultValue(255)]
    public int GptpPriority1 { get; set; } = 255;

    [DefaultValue(255)]
    public int GptpPriority2 { get; set; } = 255;

    // ---- session announcement ----

    [MaxLength(200)]
    [DefaultValue("239.255.255.255")]
    public required string SdpAddress { get; set; }

    [Required]
    [DefaultValue(9875)]
    public required int SdpPort { get; set; }

    /// <summary>
    /// These nullable booleans keep a third, unset state that is distinct from false.
    /// </summary>
    public bool? PersistConfiguration { get; set; }

    public bool? PtpOverIpv6 { get; set; }

    public int? SipPort { get; set; }

    [MaxLength(1000)]
    public string? FeatureOverrides { get; set; }

    // ---- nmos ----

    [DefaultValue(false)]
    public bool NmosEnabled { get; set; }

    [DefaultValue(false)]
    public bool NmosUseTls { get; set; }

    [DefaultValue(false)]
    public bool NmosAuthRequired { get; set; }

    [JsonIgnore]
    [MaxLength(1000)]
    public string? NmosAuthSecret { get; set; }

    /// <summary>
    /// This value is computed, not stored. It is true only when the secret is non-empty, so an
    /// empty string counts as not configured, and it still appears in JSON while the secret does
    /// not.
    /// </summary>
    [NotMapped]
    public bool NmosAuthSecretConfigured => !string.IsNullOrEmpty(NmosAuthSecret);

    [DefaultValue(false)]
    public bool NmosControllerEnabled { get; set; }

    // ---- scheduler ----

    [Required]
    [DefaultValue(42000)]
    public int SchedulerPortRangeStart { get; set; } = 42000;

    /// <summary>
    /// The defaults 42000 and 43999 bound the scheduler port range; counting both ends, that is
    /// 2000 ports.
    /// </summary>
    [Required]
    [DefaultValue(43999)]
    public int SchedulerPortRangeEnd { get; set; } = 43999;

    [DefaultValue(18)]
    public int PlayoutDelayMs { get; set; } = 18;

    [DefaultValue(18)]
    public int ForwardingLeadMs { get; set; } = 18;

    [DefaultValue(20)]
    public int ResyncThresholdMs { get; set; } = 20;

    [DefaultValue(40)]
    public int EarlyWindowMs { get; set; } = 40;

    /// <summary>
    /// Range(0, 63) matches the 6-bit DSCP field and is checked only by annotation validation, not
    /// on assignment. 46 is the standard Expedited Forwarding code point, and VideoDscp's 34 is
    /// AF41.
    /// </summary>
    [Range(0, 63)]
    [DefaultValue(46)]
    public int AudioDscp { get; set; } = 46;

    [Range(0, 63)]
    [DefaultValue(34)]
    public int VideoDscp { get; set; } = 34;

    [DefaultValue(50054)]
    public int NmosPort { get; set; } = 50054;

    [DefaultValue(50055)]
    public int NmosEventsPort { get; set; } = 50055;

    [DefaultValue(5001)]
    public int NmosControllerFacadePort { get; set; } = 5001;

    public bool UseAdminTurn { get; set; } = true;

    // ---- gRPC connection ----

    /// <summary>Endpoint for the gRPC connection to the running instance.</summary>
    [Required]
    [MaxLength(200)]
    public required string GrpcUri { get; set; } = "http://localhost:50051";

    /// <summary>
    /// Because of JsonIgnore, this flag is neither returned to clients nor accepted from request
    /// bodies.
    /// </summary>
    [JsonIgnore]
    public bool GrpcTlsActive { get; set; }

    /// <summary>API key the client sends on gRPC calls; never serialized.</summary>
    [JsonIgnore]
    [MaxLength(1000)]
    public string? GrpcApiKey { get; set; }

    [JsonIgnore]
    [MaxLength(100)]
    public string? GrpcApiKeyId { get; set; }

    /// <summary>
    /// Like NmosAuthSecretConfigured, this lets clients see whether an API key exists without
    /// exposing the key itself.
    /// </summary>
    [NotMapped]
    public bool GrpcApiKeyConfigured => !string.IsNullOrEmpty(GrpcApiKey);

    [JsonIgnore]
    [MaxLength(32000)]
    public string? TlsCaCertificatePem { get; set; }
    public long? CertificateAuthorityId { get; set; }

    [JsonIgnore]
    [MaxLength(4000)]
    public string? ArcherAnalogSettings { get; set; }

    [MaxLength(50)]
    public string? AcknowledgedCoreVersion { get; set; }

    [MaxLength(50)]
    public string? AcknowledgedAdminVersion { get; set; }

    /// <summary>
    /// These navigation collections have no initializer, so they are null on a new object until
    /// assigned; code that iterates them must handle null.
    /// </summary>
    public ICollection<AtherInstanceAudioNetworkConfigurationModel>? AudioNetworkConfigurations { get; set; }

    public ICollection<AtherInstanceNetworkInterfaceModel>? NetworkInterfaces { get; set; }

    public ICollection<AtherInstanceInputAudioDeviceModel>? InputAudioDevices { get; set; }

    public ICollection<AtherInstanceOutputAudioDeviceModel>? OutputAudioDevices { get; set; }
}
