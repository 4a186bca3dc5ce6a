/*
 * Ties one numeric channel label to its parent inbound stream, so a stream with several labels
 * needs several rows.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// Single label per row.
public class InboundChannelConfigurationModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long InboundStreamModelId { get; set; }

    [Required]
    public required long Label { get; set; }
}
