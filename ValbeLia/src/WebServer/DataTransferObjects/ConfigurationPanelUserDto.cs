/*
 * Defines the panel-user shapes used by the configuration endpoints: a full user record with
 * roles, tags, scope fields and media profile, and request bodies for adding users by id, choosing
 * a scope and replacing roles. They hold no logic. Validation comes from data-annotation
 * attributes, and list and media members start initialized, so an omitted field leaves them empty
 * instead of null.
 */
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// The C# required members must be set in every object initializer, so no record can be built
/// without them.
/// </summary>
public class ConfigurationPanelUserDto
{
    [Required]
    public required long Id { get; set; }

    [Required]
    public required Guid PanelUserId { get; set; }

    [Required]
    public required string Username { get; set; }

    [Required]
    public required string DisplayName { get; set; }

    [Required]
    public required WebPanelUserAuthSource AuthSource { get; set; }

    [Required]
    public required bool NeedsSetup { get; set; }

    public string? ResetCode { get; set; }

    [Required]
    public List<string> Tags { get; set; } = new();

    [Required]
    public List<ConfigurationPanelUserRoleDto> Roles { get; set; } = new();

    public long? JunctionId { get; set; }

    public long? ClusterId { get; set; }

    [Required]
    public bool IsGlobal { get; set; }

    public string? CoreName { get; set; }

    public string? ClusterName { get; set; }

    [Required]
    public PanelMediaProfileDto Media { get; set; } = new();
}

public class ConfigurationPanelUserAddDto
{
    [Required]
    public List<Guid> PanelUserIds { get; set; } = new();

    public long? JunctionId { get; set; }

    public long? ClusterId { get; set; }
}

public class ConfigurationPanelUserScopeDto
{
    [Required]
    public bool Global { get; set; }

    public long? JunctionId { get; set; }
}

public class ConfigurationPanelUserSetRolesDto
{
    [Required]
    public List<ConfigurationPanelUserRoleDto> Roles { get; set; } = new();
}
