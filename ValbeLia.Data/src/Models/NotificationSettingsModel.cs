/*
 * Holds notification settings: an optional public admin URL, per-recipient and per-channel rate
 * limits, a dedupe window in minutes and a digest flag, each with a default.
 */
namespace ValbeLia.Models;

using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

public class NotificationSettingsModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [MaxLength(500)]
    public string? AdminPublicUrl { get; set; }

    public int RecipientBurst { get; set; } = 5;

    public int RecipientWindowMinutes { get; set; } = 15;

    public int ChannelMaxPerHour { get; set; } = 60;

    public int DedupeMinutes { get; set; } = 30;

    public bool SendDigest { get; set; } = true;
}
