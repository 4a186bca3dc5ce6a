using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Access granted on a specific partition to a user or an admin group.
/// </summary>
public class PartitionGrantModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long PartitionId { get; set; }

    /// <summary>
    /// Decides whether PrincipalId names a user or an admin group.
    /// </summary>
    public PrincipalKind PrincipalKind { get; set; }

    /// <summary>A user id for <see cref="PrincipalKind.User"/>, an admin group id for <see cref="PrincipalKind.Group"/>.</summary>
    public long PrincipalId { get; set; }

    public bool OverridePermissions { get; set; }
}

/// <summary>One section permission row on a <see cref="PartitionGrantModel"/>.</summary>
public class PartitionGrantPermissionModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Links the row to its PartitionGrantModel. Each row grants one Section at one AccessLevel.
    /// </summary>
    public long PartitionGrantId { get; set; }

    [Required, MaxLength(100)]
    public required string Section { get; set; }

    public AccessLevels AccessLevel { get; set; }
}
