using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// There can be only one entity per (network configuration, session, entity type, channel,
/// direction) combination. A duplicate insert fails at the database.
/// </summary>
[Index(nameof(AtherInstanceAudioNetworkConfigurationModelId), nameof(SessionId), nameof(EntityType), nameof(ChannelIndex), nameof(AudioDirection), IsUnique = true)]
public class AudioEntityModel
{
    /// <summary>
    /// The database assigns the identity. Clients still must send the Id key, which may be null for
    /// a new row.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [JsonRequired]
    public long? Id { get; set; }              
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    [Required]
    [MaxLength(200)]
    public required string Label { get; set; }          
    /// <summary>
    /// JsonRequired on non-nullable enums and uints rejects payloads that omit them, instead of
    /// silently defaulting to 0.
    /// </summary>
    [JsonRequired]
    public EntityType EntityType { get; set; }         
    [Required]
    public required AudioDirection AudioDirection { get; set; } = AudioDirection.Unassigned;              
    /// <summary>
    /// Unsigned, so negative session ids or channel indexes fail during JSON deserialization.
    /// </summary>
    [JsonRequired]
    public uint SessionId { get; set; }                 
    [JsonRequired]
    public uint ChannelIndex { get; set; }
    //Four Associated Panel channels for this Audio Entity
    public ICollection<PanelKeyAudioEntityModel> AssociatedPanelKeys { get; set; }
    /// <summary>
    /// True when the entity's owning NetworkInterface is currently disabled,
    /// meaning the Core rejects every protocol operation that targets it
    /// (duplex flip, run, fault, muting). Drives the grayed-out / non-clickable
    /// treatment in the admin panel. Not persisted — recomputed per request in
    /// the Web.API, same as Muted/Faulted/IsPlaying.
    /// </summary>
    [NotMapped]
    public bool OwnerDisabled { get; set; }
}
