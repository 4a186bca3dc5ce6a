using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// An admin login: directory accounts are matched by <see cref="ExternalId"/> and never store a password,
/// local accounts use <see cref="UserName"/> plus a <see cref="PasswordHash"/>.
/// </summary>
public class AdminUserModel
{
    /// <summary>
    /// Must appear in JSON, though its value may be null.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }

    public AdminUserKind Kind { get; set; }

    /// <summary>The directory this account signs in through.</summary>
    public long? DirectoryServerId { get; set; }

    /// <summary>
    /// Required for every kind of account, including directory accounts matched by ExternalId.
    /// </summary>
    [Required, MaxLength(256)]
    public required string UserName { get; set; }

    [MaxLength(256)]
    public string? DisplayName { get; set; }

    /// <summary>Directory sync key.</summary>
    [MaxLength(128)]
    public string? ExternalId { get; set; }

    /// <summary>Never returned to clients.</summary>
    [JsonIgnore]
    [MaxLength(500)]
    public string? PasswordHash { get; set; }

    public bool Disabled { get; set; }

    /// <summary>
    /// Nullable, so a row may carry no creation time.
    /// </summary>
    public DateTimeOffset? CreatedAt { get; set; }

    /// <summary>Time of the last successful admin sign-in.</summary>
    public DateTimeOffset? LastSignInAt { get; set; }
}
