using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

// The users, groups and access grants of AdminAccessController, with the members it reads and sets.

public class AdminUserDto
{
    public long Id { get; set; }
    public AdminUserKind Kind { get; set; }
    public long? DirectoryServerId { get; set; }
    public string? DirectoryName { get; set; }
    public string UserName { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public bool Disabled { get; set; }
    public DateTimeOffset? CreatedAt { get; set; }
    public DateTimeOffset? LastSignInAt { get; set; }
    /// <summary>
    /// Lists start empty rather than null, so a user in no groups or with no tags comes out as an
    /// empty list.
    /// </summary>
    public List<long> GroupIds { get; set; } = new();
    public List<string> Tags { get; set; } = new();
}

/// <summary>
/// The body a client sends to create or update a user. It has no Id, no times and no tags.
/// </summary>
public class AdminUserSaveDto
{
    public AdminUserKind Kind { get; set; }
    public long? DirectoryServerId { get; set; }
    public string? UserName { get; set; }
    public string? DisplayName { get; set; }
    /// <summary>A local user's password; blank on update keeps the current one.</summary>
    public string? Password { get; set; }
    /// <summary>
    /// A request that leaves out Disabled reads as false.
    /// </summary>
    public bool Disabled { get; set; }
    public List<long> GroupIds { get; set; } = new();
}

public class AdminGroupMappingDto
{
    /// <summary>
    /// Nullable, so a mapping can name an external group without naming a directory server.
    /// </summary>
    public long? DirectoryServerId { get; set; }
    public string ExternalGroup { get; set; } = string.Empty;
}

public class AdminGroupDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsAdministrators { get; set; }
    /// <summary>
    /// One AccessLevels value per string key. An empty dictionary is sent as an empty object, not
    /// null.
    /// </summary>
    public Dictionary<string, AccessLevels> Permissions { get; set; } = new();
    public List<long> MemberUserIds { get; set; } = new();
    public List<long> MemberApiKeyIds { get; set; } = new();
    public List<AdminGroupMappingDto> Mappings { get; set; } = new();
    public List<string> Tags { get; set; } = new();
}

public class AdminGroupSaveDto
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public Dictionary<string, AccessLevels> Permissions { get; set; } = new();
    public List<long> MemberUserIds { get; set; } = new();
    public List<long> MemberApiKeyIds { get; set; } = new();
    public List<AdminGroupMappingDto> Mappings { get; set; } = new();
}

/// <summary>A grant on one partition or one core (the target) to a user, group or API key.</summary>
public class AccessGrantDto
{
    public long Id { get; set; }
    public long TargetId { get; set; }
    public string TargetName { get; set; } = string.Empty;
    public PrincipalKind PrincipalKind { get; set; }
    public long PrincipalId { get; set; }
    public string PrincipalName { get; set; } = string.Empty;
    public bool OverridePermissions { get; set; }
    public Dictionary<string, AccessLevels> Permissions { get; set; } = new();
}

public class AccessGrantSaveDto
{
    public long TargetId { get; set; }
    public PrincipalKind PrincipalKind { get; set; }
    public long PrincipalId { get; set; }
    public bool OverridePermissions { get; set; }
    public Dictionary<string, AccessLevels> Permissions { get; set; } = new();
}

public class AdminApiKeyDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Prefix { get; set; } = string.Empty;
    /// <summary>
    /// Listings carry the key only in this masked form and by its prefix.
    /// </summary>
    public string MaskedKey { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset? ExpiresAt { get; set; }
    public DateTimeOffset? LastUsedAt { get; set; }
    public DateTimeOffset? RevokedAt { get; set; }
    /// <summary>Active, Expired or Revoked.</summary>
    public string Status { get; set; } = string.Empty;
    public List<long> GroupIds { get; set; } = new();
    public List<string> GroupNames { get; set; } = new();
    public List<long> PartitionIds { get; set; } = new();
    public List<string> Tags { get; set; } = new();
}

public class AdminApiKeyCreateDto
{
    public string? Name { get; set; }
    /// <summary>
    /// Nullable, so a key can be created without an ExpiresAt.
    /// </summary>
    public DateTimeOffset? ExpiresAt { get; set; }
    public List<long> GroupIds { get; set; } = new();
    public List<long> PartitionIds { get; set; } = new();
}

/// <summary>The new key and its token, which is shown this once.</summary>
public class AdminApiKeyCreatedDto
{
    /// <summary>
    /// Starts as a new AdminApiKeyDto, so Key is never null even before it is set.
    /// </summary>
    public AdminApiKeyDto Key { get; set; } = new();
    public string Token { get; set; } = string.Empty;
}

/// <summary>
/// Wraps a single string so the value travels as an object with a Value member rather than as a
/// bare string.
/// </summary>
public class SecretValueDto
{
    public string Value { get; set; } = string.Empty;
}
