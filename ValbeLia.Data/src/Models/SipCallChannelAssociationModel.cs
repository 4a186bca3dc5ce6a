using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Per-ACR-endpoint mixing matrix. One row = one channel of the per-call transmit
/// block: a source entity's channel, with gain applied, routed onto one
/// SIP transmit channel. Transmit-side only (see SipCallChannelAssociationConfigurator).
/// </summary>
public class SipCallChannelAssociationModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>Session id of the SIP endpoint this mapping applies to.</summary>
    [Required]
    public required uint SessionId { get; set; }

    /// <summary>
    /// 0-based channel index within the endpoint's per-call transmit block.
    /// One row per (SessionId, TxChannelIndex). A single source channel may feed
    /// multiple call channels (broadcast) by posting several rows that point at the
    /// same source entity.
    /// </summary>
    [Required]
    public required uint TxChannelIndex { get; set; }

    /// <summary>
    /// Navigation to the source audio entity.
    /// </summary>
    public AudioEntityModel? SourceEntity { get; set; }

    /// <summary>
    /// FK to the source audio entity. 
    /// </summary>
    [Required, JsonRequired]
    public long SourceEntityId { get; set; }

    /// <summary>
    /// Right-hand <c>Gain</c> terminus in this configurator's
    /// <c>SourceChannel -&gt; Gain -&gt; OutboundChannel</c> chain (see the
    /// <seealso cref="GainDbAttribute"/> chain map). The SIP stack owns the per-call
    /// transmit audio input and does its own weighted sum; the resolved level is
    /// converted dB-&gt;linear and emitted as a <c>ChannelMapping=</c> 0.0-1.0 scalar
    /// that the delegate applies before summing.
    /// </summary>
    [Required]
    [GainDb]
    public required float Gain { get; set; }
}
