/*
 * Stores an HTTP auth profile as unparsed JSON text of no set length, tied to one audio network
 * configuration and enabled by default.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class HttpAuthProfileModel
{
    [JsonRequired]
    public long? Id { get; set; }

    [Required]
    public required long InstanceAudioNetworkConfigurationModelId { get; set; }

    [Required]
    public required string ProfileDefinitionJson { get; set; }

    public bool Enabled { get; set; } = true;
}
