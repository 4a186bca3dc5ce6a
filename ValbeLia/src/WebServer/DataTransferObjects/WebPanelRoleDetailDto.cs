using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelRoleMemberDto
{
    [Required]
    public required long UserId { get; set; }

    [Required]
    public required bool IsForced { get; set; }

    /// <summary>
    /// True if this is the new-user default role for the bound configuration.
    /// </summary>
    public bool IsDefault { get; set; }
}

public class WebPanelRoleDetailDto
{
    [Required]
    public required long Id { get; set; }

    [Required]
    public required string Name { get; set; }

    /// <summary>
    /// The detail view does not show how a role becomes an admin role; creating one only takes a
    /// name and optional bindings.
    /// </summary>
    [Required]
    public required bool IsAdmin { get; set; }

    [Required]
    public required List<WebPanelRoleMemberDto> Members { get; set; }

    /// <summary>
    /// Party lines added to this web panel role's palette.
    /// Empty means every party line is available to members of this role.
    /// </summary>
    [Required]
    public required List<long> PartyLineIds { get; set; }
}

public class WebPanelRolePartyLineAssignDto
{
    [Required]
    public required long RoleId { get; set; }

    /// <summary>
    /// This list replaces the role's palette as a whole, and an empty list returns the role to the
    /// state where every party line is available.
    /// </summary>
    [Required]
    public required List<long> PartyLineIds { get; set; }
}

public class WebPanelRoleUserAssignDto
{
    [Required]
    public required long RoleId { get; set; }

    [Required]
    public required List<long> UserIds { get; set; }
}

public class WebPanelRoleUserForcedDto
{
    [Required]
    public required long RoleId { get; set; }

    [Required]
    public required long UserId { get; set; }

    [Required]
    public required bool Forced { get; set; }
}
