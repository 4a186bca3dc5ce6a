using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>One outbound destination for an outgoing stream.</summary>
public class StreamRoutingDestinationAddressModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>FK to the owning outgoing stream.</summary>
    [Required]
    public required long StreamRoutingOutgoingStreamModelId { get; set; }
    /// <summary>IP literal.</summary>
    [Required, MaxLength(100)]
    public required string IpAddress { get; set; } = string.Empty;

    /// <summary>UDP port.</summary>
    [Required]
    public required int Port { get; set; }

    /// <summary>Optional client-side UDP bind for this outbound leg. Null = inherit the parent stream's DestinationInterfaceAddress.</summary>
    [MaxLength(100)]
    public string? DestinationInterfaceAddress { get; set; }

    /// <summary>Opaque inner blob (same schema as parent SecurityJson). NULL = inherit parent.</summary>
    [JsonConverter(typeof(RedactedSecurityJsonConverter))]
    [MaxLength(4000)]
    public string? SecurityJson { get; set; }
    /// <summary>
    /// Navigation to the owning outgoing stream. It is left out of JSON so that serializing a
    /// stream with its DestinationAddresses does not loop from child back to parent.
    /// StreamRoutingOutgoingStreamModelId carries the link on the wire.
    /// </summary>
    [JsonIgnore]
    public StreamRoutingOutgoingStreamModel? OutgoingStream { get; set; }
}
