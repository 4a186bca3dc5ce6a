using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// One mapping group for the web panel's directory lookup: the directory group it applies to, and the ids
/// of the roles it grants. Role ids reference <see cref="WebPanelDirectoryRoleDto"/>.
/// </summary>
public class WebPanelDirectoryGroupDto
{
    /// <summary>
    /// The directory group name as written.
    /// </summary>
    [Required]
    [MaxLength(500)]
    public required string GroupName { get; set; }

    /// <summary>
    /// The granted role ids. May be empty.
    /// </summary>
    [Required]
    public List<long> RoleIds { get; set; } = [];
}

/// <summary>
/// One role a directory group may be granted. A role entry carries its owner's core and configuration
/// names.
/// </summary>
public class WebPanelDirectoryRoleDto
{
    /// <summary>
    /// The role's identifier within its owner's database.
    /// </summary>
    [Required]
    public required long Id { get; set; }

    /// <summary>
    /// Role name for display. Ids are only unique within one owner's database, so the same Id can
    /// appear for the Core and for a configuration. CoreName is what separates them.
    /// </summary>
    [Required]
    public required string Name { get; set; }

    /// <summary>
    /// Null/empty for the Core's roles; otherwise the name of the configuration database owning this role.
    /// </summary>
    public string? CoreName { get; set; }

    /// <summary>
    /// Descriptive only; see <see cref="CoreName"/> on how it owns the role.
    /// </summary>
    public string? ConfigurationName { get; set; }
}

/// <summary>
/// Which sign-in sources the web panel authenticates against: the directory and Entra.
/// </summary>
public class WebPanelSignInSourcesDto
{
    /// <summary>
    /// Whether the directory serves the web panel.
    /// </summary>
    [Required]
    public required bool Directory { get; set; }

    /// <summary>
    /// Whether an enabled Entra configuration serves the web panel.
    /// </summary>
    [Required]
    public required bool Entra { get; set; }

    /// <summary>
    /// The active configuration database's name. Null when the Core owns the directory.
    /// </summary>
    public string? CoreName { get; set; }
}

/// <summary>
/// The directory mapping form: the current mappings, which roles may be granted, whether the directory
/// and/or Entra groups serve the web panel, and a warning about the last sync.
/// </summary>
public class WebPanelDirectoryGroupsDto
{
    /// <summary>
    /// Whether the directory serves the web panel.
    /// </summary>
    [Required]
    public bool DirectoryOn { get; set; }

    /// <summary>
    /// Whether an enabled Entra sync configuration serves the web panel.
    /// </summary>
    [Required]
    public bool EntraOn { get; set; }

    /// <summary>
    /// Directory group mappings. The RoleIds in each entry refer to Id values in Roles. The list is
    /// empty when no directory group is mapped, and each group may itself grant no roles.
    /// </summary>
    [Required]
    public List<WebPanelDirectoryGroupDto> Groups { get; set; } = [];

    /// <summary>
    /// The configured Entra groups, same shape as the directory <see cref="Groups"/> list.
    /// </summary>
    [Required]
    public List<WebPanelDirectoryGroupDto> EntraGroups { get; set; } = [];

    /// <summary>
    /// The roles that may be granted, drawn from the Core and from configuration databases. Both
    /// Groups and EntraGroups refer to these entries by Id, so a mapping is read against this list
    /// rather than on its own.
    /// </summary>
    [Required]
    public List<WebPanelDirectoryRoleDto> Roles { get; set; } = [];

    /// <summary>
    /// Set when a source is enabled but its last sync left no usable users. Null otherwise.
    /// </summary>
    public string? SyncWarning { get; set; }
}

/// <summary>
/// A trial sign-in request for one directory configuration, addressed by the instance id.
/// </summary>
public class WebPanelDirectoryTestRequestDto
{
    /// <summary>
    /// The instance the test runs against.
    /// </summary>
    public long? InstanceId { get; set; }

    /// <summary>
    /// The directory user id to trial sign in as.
    /// </summary>
    [Required]
    [MaxLength(256)]
    public required string UserId { get; set; }

    /// <summary>
    /// The password to sign the directory user in with.
    /// </summary>
    [Required]
    [MaxLength(1024)]
    public required string Password { get; set; }
}

/// <summary>
/// The outcome of a directory sign-in trial. On failure <see cref="Error"/> carries the reason.
/// </summary>
public class WebPanelDirectoryTestResultDto
{
    /// <summary>
    /// Whether the trial succeeded.
    /// </summary>
    [Required]
    public required bool Ok { get; set; }

    /// <summary>
    /// The failure reason when <see cref="Ok"/> is false; null on success.
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// The directory that serves the user.
    /// </summary>
    public string? CoreName { get; set; }

    /// <summary>
    /// The user's distinguished name when resolved; null otherwise.
    /// </summary>
    public string? UserDn { get; set; }

    /// <summary>
    /// The user's directory group memberships (empty on failure).
    /// </summary>
    [Required]
    public List<string> Groups { get; set; } = [];

    /// <summary>
    /// The names of the roles those groups would grant (empty on failure).
    /// </summary>
    [Required]
    public List<string> RoleNames { get; set; } = [];
}
