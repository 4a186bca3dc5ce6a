using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelUserCreateDto
{
    /// <summary>
    /// Required configuration this web panel user belongs to.
    /// </summary>
    [Required]
    public required long AudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// Optional ATHER instance configuration binding. When set, SSO login also
    /// updates the core identity for this configuration.
    /// </summary>
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    [Required]
    [MaxLength(64)]
    public required string UserId { get; set; }

    [Required]
    [MaxLength(128)]
    public required string DisplayName { get; set; }

    public WebPanelUserAuthSource AuthSource { get; set; }

    /// <summary>
    /// Optional role assignments to create with the user.
    /// </summary>
    public List<WebPanelUserRoleAssignmentDto> Roles { get; set; } = new();

    /// <summary>
    /// Optional dispatch tags.
    /// </summary>
    public List<string> Tags { get; set; } = new();
}

public class WebPanelUserRoleAssignmentDto
{
    [Required]
    public required long RoleId { get; set; }

    public bool IsForced { get; set; }

    public bool IsDefault { get; set; }

    public string? RoleName { get; set; }

    public string? CoreName { get; set; }
}

public class WebPanelUserSetRolesDto
{
    public List<WebPanelUserRoleAssignmentDto> Roles { get; set; } = new();
}

public class WebPanelUserUpdateDto
{
    [Required]
    [MaxLength(128)]
    public required string DisplayName { get; set; }

    /// <summary>
    /// Full replacement for dispatch tags. Null leaves the existing tags unchanged.
    /// </summary>
    public List<string>? Tags { get; set; }
}

public class WebPanelUserAuthSourceDto
{
    [Required]
    public required WebPanelUserAuthSource AuthSource { get; set; }
}
