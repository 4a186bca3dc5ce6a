/*
 * Links a source audio entity to a destination audio entity with a gain, holding each entity both
 * as navigation and foreign-key id.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

public class AudioStreamChannelAssociationModel
{
    [JsonRequired]
    public required long? Id { get; set; }
    public AudioEntityModel SourceEntity { get; set; } = null!;
    [Required]
    public long SourceEntityId { get; set; }
    public AudioEntityModel DestinationEntity { get; set; } = null!;
    [Required]
    public long DestinationEntityId { get; set; }
    /// <summary>
    /// GainDb limits this to -72 through +18 dB.
    /// </summary>
    [Required]
    [GainDb]
    public required long Gain { get; set; } = 0;
}
