/*
 * Holds one forwarding destination: its IP and port, an optional interface address, and
 * per-destination transport, security and AVB settings stored as text and JSON, with the same
 * limits as the outbound destination fields.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// Data-layer combined view of a packet forwarding stream's destination ips for API transport
public class PacketForwardingDestinationAddressModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long PacketForwardingStreamModelId { get; set; }

    /// <summary>
    /// The required modifier still makes initializers set this, so the empty default shows only
    /// where that check is skipped.
    /// </summary>
    [Required]
    [MaxLength(100)]
    public required string IpAddress { get; set; } = string.Empty;

    [Required]
    public required int Port { get; set; }

    /// <summary>
    /// Optional here, whereas OutboundStreamDestinationAddressModel requires its InterfaceAddress.
    /// </summary>
    [MaxLength(100)]
    public string? DestinationInterfaceAddress { get; set; }

    // Free-form text here
    [MaxLength(20)]
    public string? TransportProtocol { get; set; }

    [MaxLength(20)]
    public string? TcpRole { get; set; }

    [MaxLength(2000)]
    public string? SrtSettingsJson { get; set; }

    [MaxLength(4000)]
    public string? SecurityJson { get; set; }

    [MaxLength(20)]
    public string? MediaTransport { get; set; }

    [MaxLength(1000)]
    public string? AvbSettingsJson { get; set; }

    [JsonIgnore] // back-reference only, never serialized
    public PacketForwardingStreamModel? PacketForwardingStream { get; set; }
}
