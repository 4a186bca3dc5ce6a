using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Access granted on an individual instance to a user or an admin group: the instance counterpart of
/// <see cref="PartitionGrantModel"/>.
/// </summary>
public class InstanceGrantModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// The instance this grant applies to.
    /// </summary>
    public long AtherInstanceModelId { get; set; }

    /// <summary>
    /// Decides whether PrincipalId names a user or an admin group.
    /// </summary>
    public PrincipalKind PrincipalKind { get; set; }

    /// <summary>A user id for <see cref="PrincipalKind.User"/>, an admin group id for <see cref="PrincipalKind.Group"/>.</summary>
    public long PrincipalId { get; set; }

    public bool OverridePermissions { get; set; }
}

/// <summary>
/// One section permission row on an <see cref="InstanceGrantModel"/>.
/// </summary>
public class InstanceGrantPermissionModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Links the row to its InstanceGrantModel. Each row grants one Section at one AccessLevel.
    /// </summary>
    public long InstanceGrantId { get; set; }

    [Required, MaxLength(100)]
    public required string Section { get; set; }

    public AccessLevels AccessLevel { get; set; }
}
