/*
 * Pairs a channel kind with a provider, an optional secret and JSON settings. Recipients link to
 * it through NotificationRecipientModel.NotificationChannelModelId.
 */
namespace ValbeLia.Models;

using ValbeLia.Models.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// A named sending account; per-provider options live in SettingsJson.
public class NotificationChannelModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }

    public NotificationChannelKind Kind { get; set; }

    public NotificationProvider Provider { get; set; }

    public bool Enabled { get; set; } = true;

    [MaxLength(4000)]
    public string? Secret { get; set; }

    /// <summary>
    /// Defaults to "{}", an empty JSON object, so a new channel's settings still parse as JSON.
    /// </summary>
    [MaxLength(4000)]
    public string SettingsJson { get; set; } = "{}";

    /// <summary>
    /// JsonIgnore here and on each recipient's Channel keeps recipients out of channel JSON and
    /// avoids a reference loop.
    /// </summary>
    [JsonIgnore]
    public ICollection<NotificationRecipientModel>? Recipients { get; set; }

    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;
}
