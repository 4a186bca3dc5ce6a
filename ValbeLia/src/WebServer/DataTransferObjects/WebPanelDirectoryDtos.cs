/*
 * Shapes for configuring and testing directory sign-in to the web panel: groups mapped to role
 * ids, roles, which sign-in sources are on, the full directory and Entra settings, and a test
 * request with its result. Validation comes only from data annotations. Property initializers give
 * defaults, such as NestedGroups true and 12 session hours, that stay in place when a request
 * omits the field.
 */
using ValbeLia.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelDirectoryGroupDto
{
	[Required]
	[MaxLength(500)]
	public required string GroupName { get; set; }

	/// <summary>
	/// [Required] on a list only rejects null, so the initializer lets an omitted RoleIds pass as
	/// an empty list.
	/// </summary>
	[Required]
	public List<long> RoleIds { get; set; } = new List<long>();
}

public class WebPanelDirectoryRoleDto
{
	[Required]
	public required long Id { get; set; }

	[Required]
	public required string Name { get; set; }

	public string? CoreName { get; set; }

	public string? ConfigurationName { get; set; }
}

public class WebPanelSignInSourcesDto
{
	[Required]
	public required bool Directory { get; set; }

	[Required]
	public required bool Entra { get; set; }

	public string? CoreName { get; set; }
}

public class WebPanelDirectoryDto
{
	[Required]
	public required bool Enabled { get; set; }

	[Required]
	public required WebPanelDirectoryKind Kind { get; set; }

	/// <summary>
	/// 253 characters is the longest full DNS name.
	/// </summary>
	[MaxLength(253)]
	public string Domain { get; set; } = string.Empty;

	[MaxLength(253)]
	public string Host { get; set; } = string.Empty;

	/// <summary>
	/// Port has no range check, and an omitted value is 0.
	/// </summary>
	public int Port { get; set; }

	[Required]
	public required WebPanelDirectoryTransport Transport { get; set; }

	public string? CaCertificatePem { get; set; }

	[MaxLength(500)]
	public string BindFormat { get; set; }

	[MaxLength(500)]
	public string BaseDn { get; set; } = string.Empty;

	[MaxLength(500)]
	public string UserFilter { get; set; }

	public bool NestedGroups { get; set; } = true;

	public int SessionHours { get; set; } = 12;

	[Required]
	public List<WebPanelDirectoryGroupDto> Groups { get; set; } = new List<WebPanelDirectoryGroupDto>();

	public bool EntraEnabled { get; set; }

	[MaxLength(100)]
	public string EntraTenantId { get; set; }

	[MaxLength(64)]
	public string EntraClientId { get; set; }

	[MaxLength(253)]
	public string EntraAuthorityHost { get; set; }

	public int EntraSessionHours { get; set; } = 12;

	public List<WebPanelDirectoryGroupDto> EntraGroups { get; set; } = new List<WebPanelDirectoryGroupDto>();

	/// <summary>
	/// Roles is nullable, unlike Groups and EntraGroups, so it can be left out entirely.
	/// </summary>
	public List<WebPanelDirectoryRoleDto>? Roles { get; set; }

	public string? SyncWarning { get; set; }
}

public class WebPanelDirectoryTestRequestDto
{
	public long? InstanceId { get; set; }

	[Required]
	[MaxLength(256)]
	public required string UserId { get; set; }

	/// <summary>
	/// Passwords here allow up to 1024 characters, longer than the 100 used for local accounts.
	/// </summary>
	[Required]
	[MaxLength(1024)]
	public required string Password { get; set; }
}

public class WebPanelDirectoryTestResultDto
{
	[Required]
	public required bool Ok { get; set; }

	public string? Error { get; set; }

	public string? CoreName { get; set; }

	public string? UserDn { get; set; }

	[Required]
	public List<string> Groups { get; set; } = new List<string>();

	[Required]
	public List<string> RoleNames { get; set; } = new List<string>();
}
