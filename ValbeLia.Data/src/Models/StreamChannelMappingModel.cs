using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Channel mapping between an inbound stream (Incoming*) and one of the
/// instance's outbound stream-creator rows (Outgoing*). Resolves at delegate
/// rebuild time to a copychannel operation that lands the inbound
/// channel's data into the outbound stream's runtime buffer.
/// </summary>
public class StreamChannelMappingModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>Identifier of the inbound stream.</summary>
    [Required]
    public required uint IncomingStreamId { get; set; }

    /// <summary>Zero-based channel index within that inbound stream.</summary>
    [Required]
    public required int IncomingChannelIndex { get; set; }

    /// <summary>Identifier of the outbound stream.</summary>
    [Required]
    public required uint OutgoingStreamId { get; set; }

    /// <summary>Zero-based channel index within the outbound stream.</summary>
    [Required]
    public required int OutgoingChannelIndex { get; set; }

    /// <summary>
    /// dB gain to apply when the delegate mixes this incoming channel into its outbound slot.
    /// 0 = no attenuation; negative dB = cut. Does not touch the source stream's own
    /// <c>ChannelMapping=</c> — this operates only on the per-mapping level scalar.
    /// </summary>
    [GainDb]
    public float Gain { get; set; }

    /// <summary>FK back to the owning configuration.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
}
