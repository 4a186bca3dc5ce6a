namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>A Core-defined operator role a Party Line can be given.</summary>
public class SchedulerPanelRoleChoiceDto
{
    /// <summary>The role's ID on its own Core.</summary>
    public required long RoleId { get; set; }

    /// <summary>The role name.</summary>
    public required string Name { get; set; }

    /// <summary>
    /// Carried per role so the chooser can mark administrator roles apart from ordinary ones.
    /// </summary>
    public required bool IsAdmin { get; set; }

    /// <summary>The id of the Virtual Core instance this role was read from, so the chooser can group options.</summary>
    public required long AtherInstanceId { get; set; }

    /// <summary>The name of that Core - The group label in the chooser.</summary>
    public required string CoreName { get; set; }
}
