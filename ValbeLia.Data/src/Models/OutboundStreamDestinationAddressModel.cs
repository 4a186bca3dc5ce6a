/*
 * Gives one destination of an outbound stream: its IP, its port and a required local interface
 * address. It also carries per-destination transport, security and AVB settings kept as text and
 * JSON strings.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class OutboundStreamDestinationAddressModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long OutboundStreamModelId { get; set; }

    [Required]
    [MaxLength(100)]
    public required string IpAddress { get; set; }

    [Required]
    public required int Port { get; set; }
    
    [Required]
    [MaxLength(100)]
    public required string InterfaceAddress { get; set; }

    // Free-form text here
    [MaxLength(20)]
    public string? TransportProtocol { get; set; }

    /// <summary>
    /// This field and the JSON fields after it share InboundStreamModel's names and length limits,
    /// so settings copy between them without truncation.
    /// </summary>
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
}
