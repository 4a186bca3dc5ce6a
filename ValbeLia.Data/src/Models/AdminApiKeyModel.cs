using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Admin API credential. The <see cref="Secret"/> is never serialized.
/// </summary>
public class AdminApiKeyModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>Operator-chosen key name.</summary>
    [Required, MaxLength(200)]
    public required string Name { get; set; }

    /// <summary>
    /// Up to 32 characters. Unlike Secret, it is serialized.
    /// </summary>
    [Required, MaxLength(32)]
    public required string Prefix { get; set; }

    [JsonIgnore]
    [Required, MaxLength(1000)]
    public required string Secret { get; set; }

    [MaxLength(256)]
    public string? CreatedBy { get; set; }

    /// <summary>
    /// Set to the UTC time the object is constructed. Loading a row replaces it with the stored
    /// value.
    /// </summary>
    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    /// <summary>Null means the key does not expire.</summary>
    public DateTimeOffset? ExpiresAt { get; set; }

    public DateTimeOffset? LastUsedAt { get; set; }

    public DateTimeOffset? RevokedAt { get; set; }
}
