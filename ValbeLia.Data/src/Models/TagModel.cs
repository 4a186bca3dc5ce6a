using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Shared global tag label that can be assigned to entities.
/// </summary>
public class TagModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required, MaxLength(100)]
    public required string Name { get; set; }

    /// <summary>
    /// Normalized (trimmed, lower-cased) form of Name; the unique key and the key legacy categories are merged on.
    /// </summary>
    [MaxLength(100)]
    public string NormalizedName { get; set; } = string.Empty;

    /// <summary>
    /// Tags merged from legacy partyline categories are inserted with this set to false.
    /// </summary>
    public bool IsSecurity { get; set; }

    [MaxLength(20)]
    public string? Color { get; set; }

    [MaxLength(1000)]
    public string? Description { get; set; }
}

/// <summary>One applied tag on a typed entity key.</summary>
public class EntityTagModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long TagId { get; set; }

    /// <summary>
    /// The kind of entity that is tagged. The legacy category merge writes "PartyLine".
    /// </summary>
    [Required, MaxLength(64)]
    public required string EntityType { get; set; }

    /// <summary>
    /// The entity id stored as text, so one column serves every entity type; partyline 42 is stored
    /// as "42".
    /// </summary>
    [Required, MaxLength(128)]
    public required string EntityKey { get; set; }
}

/// <summary>A tag access rule for a user or admin group.</summary>
public class TagRuleModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long TagId { get; set; }

    public PrincipalKind PrincipalKind { get; set; }

    /// <summary>A user id for <see cref="PrincipalKind.User"/>, an admin group id for <see cref="PrincipalKind.Group"/>.</summary>
    public long PrincipalId { get; set; }

    /// <summary>
    /// A rule grants Read unless another level is set.
    /// </summary>
    public AccessLevels AccessLevel { get; set; } = AccessLevels.Read;

    public TagRuleEffect Effect { get; set; }
}
