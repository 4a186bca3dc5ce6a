/*
 * Data carriers for panel users, their linked configurations, save and set-password inputs, and
 * role assignments. The Required and MaxLength attributes are data-annotation rules that model
 * validation checks. The C# required modifier separately forces object initializers to set those
 * members at compile time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class PanelUserConfigurationDto
{
    [Required]
    public required long Id { get; set; }

    [Required]
    public required string Name { get; set; }
}

public class PanelUserDto
{
    [Required]
    public required Guid Id { get; set; }

    [Required]
    public required string Username { get; set; }

    [Required]
    public required string DisplayName { get; set; }

    /// <summary>
    /// Tags and Configurations carry the Required attribute without the required modifier, and they
    /// start as empty lists so they are non-null by default.
    /// </summary>
    [Required]
    public List<string> Tags { get; set; } = [];

    [Required]
    public required WebPanelUserAuthSource AuthSource { get; set; }

    [Required]
    public required bool AllowEmptyPassword { get; set; }

    [Required]
    public required bool NeedsSetup { get; set; }

    public string? ResetCode { get; set; }

    [Required]
    public required bool HasPassword { get; set; }

    [Required]
    public required long CreatedAt { get; set; }

    public long? LastLoginAt { get; set; }

    [Required]
    public List<PanelUserConfigurationDto> Configurations { get; set; } = [];
}

public class PanelUserSaveDto
{
    [Required]
    [MaxLength(64)]
    public required string Username { get; set; }

    [Required]
    [MaxLength(128)]
    public required string DisplayName { get; set; }

    public List<string> Tags { get; set; } = [];

    public WebPanelUserAuthSource AuthSource { get; set; }

    public bool AllowEmptyPassword { get; set; }
}

public class PanelUserSetPasswordDto
{
    public string? Password { get; set; }
}

public class ConfigurationPanelUserRoleDto
{
    [Required]
    public required long RoleId { get; set; }

    public bool IsForced { get; set; }

    public bool IsDefault { get; set; }

    public string? RoleName { get; set; }

    public string? CoreName { get; set; }

    public bool IsGlobal { get; set; }

    public long? JunctionId { get; set; }

    public long? ClusterId { get; set; }
}
