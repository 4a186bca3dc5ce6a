using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// A stream that both sends and receives, with separate address, port and transport settings for
/// each direction.
/// </summary>
public class DuplexStreamModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public bool Enabled { get; set; } = true;

    [Required]
    [MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    /// <summary>
    /// A long here, where the other stream models use uint for SessionId.
    /// </summary>
    [Required]
    public required long SessionId { get; set; }

    /// <summary>
    /// Starts at 0. The model does not increment it.
    /// </summary>
    public long SessionVersion { get; set; } = 0;

    [Required]
    [MaxLength(100)]
    public required string Codec { get; set; } = string.Empty;

    [Required]
    public required int NumberOfChannels { get; set; } = 0;

    [Required]
    public required int SampleRate { get; set; } = 0;

    [Required]
    public required int PacketTimeMicroseconds { get; set; } = 0;

    [Required]
    [MaxLength(100)]
    public required string ReceiveAddress { get; set; } = string.Empty;

    /// <summary>
    /// Not required and defaults to empty, so an empty string means no interface is chosen.
    /// </summary>
    [MaxLength(100)]
    public string ReceiveInterfaceAddress { get; set; } = string.Empty;

    [Required]
    public required int ReceivePort { get; set; }

    [MaxLength(45)]
    public string? MulticastSenderIp { get; set; }

    /// <summary>
    /// Without a value, this takes the enum's zero member.
    /// </summary>
    public ClockReference ClockReference { get; set; }

    /// <summary>
    /// Null transport, role and SRT settings mean no override. The SRT settings are unparsed JSON
    /// text.
    /// </summary>
    [MaxLength(20)]
    public string? ReceiveTransportProtocol { get; set; }

    [MaxLength(20)]
    public string? ReceiveTcpRole { get; set; }

    [MaxLength(2000)]
    public string? ReceiveSrtSettingsJson { get; set; }

    [Required]
    [MaxLength(100)]
    public required string SendAddress { get; set; } = string.Empty;

    [MaxLength(100)]
    public string SendInterfaceAddress { get; set; } = string.Empty;

    [Required]
    public required int SendPort { get; set; }

    [MaxLength(20)]
    public string? SendTransportProtocol { get; set; }

    [MaxLength(20)]
    public string? SendTcpRole { get; set; }

    [MaxLength(2000)]
    public string? SendSrtSettingsJson { get; set; }

    /// <summary>
    /// Millisecond stamp (server TickCount64) recording WHEN this stream
    /// config was provisioned, i.e. the reply to this model writing via
    /// SetStreamConfigSync. Not proof of container boot — NMOS IDs come
    /// straight from the model via DistributedIDFactory, independent of the
    /// control channel. UI connected-vs-disconnected is OPERATOR report
    /// state (intendedid echo at connect, ConnectionDegraded when it
    /// regresses to stop). NodeHealth only ages STOPPED/missing-control
    /// channels after this stamp: Ather core legitimately drops/restarts
    /// control sessions across deploy/cluster dynamism, and a stale
    /// disconnect envelope must not poison the container after the service
    /// has been rebuilt / converged. 0 means unknown/not provisioned.
    /// </summary>
    public long ProvisionedAt { get; set; } = 0;
}
