/*
 * Defines the JSON shapes for notification configuration: throttling settings, channels with their
 * recipients, save bodies for channels and recipients, validation errors, test results and a paged
 * delivery log. Enum properties that carry JsonStringEnumConverter travel as names rather than
 * numbers. Read and save shapes differ: a channel save can carry a Secret, while a listed channel
 * exposes only HasSecret, and a recipient save has a ChannelId but no Id.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Notifications;

namespace ValbeLia.WebServer.DataTransferObjects;

public class NotificationConfigurationDto
{
    /// <summary>
    /// Marked required, so System.Text.Json rejects a configuration body that omits Settings.
    /// </summary>
    public required NotificationSettingsDto Settings { get; set; }
    public List<NotificationChannelDto> Channels { get; set; } = [];
}

public class NotificationSettingsDto
{
    public string? AdminPublicUrl { get; set; }
    /// <summary>
    /// Initializers supply the values for fields absent from incoming JSON: a burst of 5, a
    /// 15-minute window, 60 per channel per hour, 30 dedupe minutes and digests on.
    /// </summary>
    public int RecipientBurst { get; set; } = 5;
    public int RecipientWindowMinutes { get; set; } = 15;
    public int ChannelMaxPerHour { get; set; } = 60;
    public int DedupeMinutes { get; set; } = 30;
    public bool SendDigest { get; set; } = true;
}

public class SaveNotificationChannelDto
{
    public required string Name { get; set; }
    /// <summary>
    /// Provider is read and written as the enum member's name, for example a string in the request
    /// body instead of its integer value.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationProvider Provider { get; set; }
    public bool Enabled { get; set; } = true;
    public NotificationChannelSettings Settings { get; set; } = new();
    /// <summary>
    /// Nullable, so a save body can leave the secret out entirely.
    /// </summary>
    public string? Secret { get; set; }
}

public class NotificationRecipientDto
{
    public long Id { get; set; }
    public long ChannelId { get; set; }
    public required string Name { get; set; }
    public string Address { get; set; } = "";
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SystemEventSeverity MinSeverity { get; set; } = SystemEventSeverity.Warning;
    /// <summary>
    /// Unlike MinSeverity, the category list has no converter attribute here.
    /// </summary>
    public List<SystemEventCategory> Categories { get; set; } = [];
    public bool Enabled { get; set; } = true;
    public bool NotifyOnClear { get; set; }
}

public class SaveNotificationRecipientDto
{
    /// <summary>
    /// Only the owning channel is given; the body has no recipient Id field.
    /// </summary>
    public long ChannelId { get; set; }
    public required string Name { get; set; }
    public string Address { get; set; } = "";
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SystemEventSeverity MinSeverity { get; set; } = SystemEventSeverity.Warning;
    public List<SystemEventCategory> Categories { get; set; } = [];
    public bool Enabled { get; set; } = true;
    public bool NotifyOnClear { get; set; }
}

public class NotificationErrorDto
{
    /// <summary>
    /// The error code goes out as a name, and Field and Message may each be null.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationErrorCode Code { get; set; }
    public string? Field { get; set; }
    public string? Message { get; set; }
}

public class NotificationTestResultDto
{
    public long RecipientId { get; set; }
    public string Recipient { get; set; } = "";
    public bool Success { get; set; }
    public string? Error { get; set; }
}

/// <summary>
/// Total is set apart from Items, so it can report more entries than the page held in Items.
/// </summary>
public class NotificationDeliveryPageDto
{
    public int Total { get; set; }
    public List<NotificationDeliveryDto> Items { get; set; } = [];
}

/// <summary>
/// A channel as the UI lists it: its non-secret settings, whether a secret is stored (never the
/// secret itself), what it still lacks, and its recipients. Written from NotificationsController.
/// </summary>
public class NotificationChannelDto
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationChannelKind Kind { get; set; }
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationProvider Provider { get; set; }
    public bool Enabled { get; set; }
    /// <summary>
    /// The same settings type is used when saving a channel, so settings round-trip in one shape.
    /// </summary>
    public NotificationChannelSettings Settings { get; set; } = new();
    public bool HasSecret { get; set; }
    public List<string> Problems { get; set; } = [];
    public List<NotificationRecipientDto> Recipients { get; set; } = [];
}

/// <summary>One attempted delivery from the delivery log. Written from NotificationsController.</summary>
public class NotificationDeliveryDto
{
    public long Id { get; set; }
    /// <summary>
    /// The time is held as a count of milliseconds since the Unix epoch rather than as a date type.
    /// </summary>
    public long TimestampUnixMs { get; set; }
    /// <summary>
    /// ChannelId is nullable, while ChannelName defaults to empty, so a delivery row can carry a
    /// name without a channel id.
    /// </summary>
    public long? ChannelId { get; set; }
    public string ChannelName { get; set; } = "";
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationProvider Provider { get; set; }
    public string Recipient { get; set; } = "";
    public string? ConditionId { get; set; }
    public string Title { get; set; } = "";
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SystemEventSeverity Severity { get; set; }
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationDeliveryStatus Status { get; set; }
    public string? ProviderMessageId { get; set; }
    public string? Error { get; set; }
}
