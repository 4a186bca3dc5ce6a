/*
 * Role shape for the web panel; only IsConfigurationWide is optional, and it defaults to false
 * when omitted.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelRoleDto
{
	[Required]
	public required long Id { get; set; }

	[Required]
	public required string Name { get; set; }

	[Required]
	public required bool IsAdmin { get; set; }

	public bool IsConfigurationWide { get; set; }
}
