/*
 * Logs each delivery attempt with its time, provider, channel name, recipient, triggering event or
 * condition, severity, title, status, and any provider message id or error.
 */
namespace ValbeLia.Models;

using ValbeLia.Models.Enums;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// Per-recipient delivery result.
public class NotificationDeliveryModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long TimestampUnixMs { get; set; }

    public long? NotificationChannelModelId { get; set; }

    public NotificationProvider Provider { get; set; }

    /// <summary>
    /// The copied channel name and provider keep the row readable when NotificationChannelModelId
    /// is null. The 200 and 320 limits match the channel's Name and the recipient's Address.
    /// </summary>
    [MaxLength(200)]
    public string ChannelName { get; set; } = "";

    [MaxLength(320)]
    public string Recipient { get; set; } = "";

    public long? SystemEventId { get; set; }

    [MaxLength(200)]
    public string? ConditionId { get; set; }

    public SystemEventSeverity Severity { get; set; }

    [MaxLength(500)]
    public string Title { get; set; } = "";

    public NotificationDeliveryStatus Status { get; set; }

    [MaxLength(200)]
    public string? ProviderMessageId { get; set; }

    [MaxLength(1000)]
    public string? Error { get; set; }
}
