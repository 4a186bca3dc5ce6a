/*
 * Stores the access level an admin group holds on one named section; each row points to its group
 * through AdminGroupId.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>One section grant on an admin group.</summary>
public class AdminGroupPermissionModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long AdminGroupId { get; set; }

    [Required, MaxLength(100)]
    public required string Section { get; set; }

    public AccessLevels AccessLevel { get; set; }
}
