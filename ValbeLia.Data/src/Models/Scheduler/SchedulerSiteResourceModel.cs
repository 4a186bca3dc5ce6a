using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

using ValbeLia.Models.Enums;

namespace ValbeLia.Models.Scheduler;

/// <summary>
/// One audio entity that a site offers to a schedule, addressed by its session, entity type and
/// channel index.
/// </summary>
public class SchedulerSiteResourceModel
{
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [JsonRequired]
    public long? Id { get; set; }

    [Required]
    public required long SchedulerSiteModelId { get; set; }

    /// <summary>
    /// Navigation for SchedulerSiteModelId; null unless it was loaded.
    /// </summary>
    public SchedulerSiteModel? Site { get; set; }

    /// <summary>
    /// When null, the resource has no label of its own.
    /// </summary>
    [MaxLength(200)]
    public string? LabelOverride { get; set; }

    /// <summary>
    /// Decides direction through Feeds and Takes; types in neither list can neither feed nor take
    /// audio.
    /// </summary>
    [Required]
    public required EntityType EntityType { get; set; }

    [Required]
    public required long SessionId { get; set; }

    /// <summary>
    /// Only this index tells apart two resources of the same session and entity type.
    /// </summary>
    [Required]
    public required int ChannelIndex { get; set; }

    /// <summary>
    /// The other end of the reservation pair; null when the resource has none.
    /// </summary>
    public long? PartnerResourceId { get; set; }

    /// <summary>True if this entity type can feed audio (a source). A party line is a
    /// send+return unit, so it counts as both a source and a destination.</summary>
    public static bool Feeds(EntityType entityType) => entityType switch
    {
        EntityType.PartyLine
            or EntityType.InputDevice
            or EntityType.InboundChannel
            or EntityType.AudioFileChannel
            or EntityType.ToneChannel
            or EntityType.SipChannel
            or EntityType.DuplexStream => true,
        _ => false,
    };

    /// <summary>True if this entity type can be TALKED to. A party line is a send+return
    /// unit — it takes a send (its input) and feeds a return (output).</summary>
    public static bool Takes(EntityType entityType) => entityType switch
    {
        EntityType.PartyLine
            or EntityType.OutputDevice
            or EntityType.OutboundChannel
            or EntityType.SipChannel
            or EntityType.DuplexStream => true,
        _ => false,
    };

    /// <summary>True if this entity type can both feed and take audio.</summary>
    public static bool BothWays(EntityType entityType) => Feeds(entityType) && Takes(entityType);

    /// <summary>True if this resource can feed audio; see <see cref="Feeds"/>.</summary>
    public bool CanFeed => Feeds(EntityType);
    /// <summary>
    /// True if this resource can be talked to; see Takes. A resource can be both a feeder and a
    /// taker.
    /// </summary>
    public bool CanTake => Takes(EntityType);
}
