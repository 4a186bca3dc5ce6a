/*
 * Subscribes one address on a channel, filtered by a minimum severity and optional categories,
 * with a flag that controls notice when a condition clears.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

using ValbeLia.Models.Enums;

// One subscriber on one channel.
public class NotificationRecipientModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long NotificationChannelModelId { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }

    // The recipient's address
    [MaxLength(320)]
    public string Address { get; set; } = "";

    public bool Enabled { get; set; } = true;

    public SystemEventSeverity MinSeverity { get; set; } = SystemEventSeverity.Alarm;

    [MaxLength(500)]
    public string? Categories { get; set; }

    public bool NotifyOnClear { get; set; }

    /// <summary>
    /// This is a JsonIgnore back-reference, so a recipient serializes with only its channel id.
    /// </summary>
    [JsonIgnore]
    public NotificationChannelModel? Channel { get; set; }
}
