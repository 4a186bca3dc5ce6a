namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>One budget line: what the core is licensed for ("licensed"), how many cores
/// of that configuration currently use ("used"), and the remainder ("remaining").</summary>
public class LicenseBudgetItemDto
{
    public string Item { get; set; } = string.Empty;
    /// <summary>
    /// Read against Used: when Used exceeds this value, the line is flagged as Over.
    /// </summary>
    public int Allocated { get; set; }
    public int Used { get; set; }
    public int Remaining { get; set; }
    /// <summary>True when used exceeds Allocated (over-assigned on this core).</summary>
    public bool Over { get; set; }
}

public class LicenseBudgetCoreDto
{
    public long InstanceId { get; set; }
    public string Name { get; set; } = string.Empty;
    public long JunctionId { get; set; }
    public List<LicenseBudgetItemDto> Items { get; set; } = new();
    /// <summary>
    /// Set by whoever builds the DTO, not derived from Items here. Keep it consistent with the
    /// items' own Over flags.
    /// </summary>
    public bool Over { get; set; }
}

/// <summary>The machine-licensing budget screen for one configuration: the configured
/// cores of the admin's selected profile licensed for this configuration ("licensed"),
/// what is already in use ("used"), and what remains and can still be given to the
/// cores in <see cref="FeatureLicenseAdministration.AdministrationController.SaveBudget"/>.
/// The backend owns the math — a core's pix* budget only shows what has been set (an
/// unset pix budget means the core's own default; see <see cref="SaveBudgetRequest.PixBudget"/>
/// for how the pix* fields are sent).</summary>
public class LicenseBudgetDto
{
    public long ConfigurationId { get; set; }
    /// <summary>The profile the allocation contents are scoped to — the one solicited
    /// via the profileId query parameter, or the admin's active one when omitted.
    /// Null indicates there is no such profile (the contents are then empty).</summary>
    public long? ProfileId { get; set; }
    /// <summary>Name of <see cref="ProfileId"/>'s profile; null when there is none.</summary>
    public string? ProfileName { get; set; }
    /// <summary>Whether <see cref="ProfileId"/> is the admin's active profile — the only
    /// one a save is accepted for. False whenever <see cref="ProfileId"/> is null.</summary>
    public bool IsActiveProfile { get; set; }
    /// <summary>Whether <see cref="ConfigurationId"/> is among the active profile's active
    /// configurations — running it can consume the limit. This does not affect the
    /// allocation contents (allocations are per configuration and solicited from the
    /// active profile). Sourced from the account license sync when available.</summary>
    public bool IsActiveConfiguration { get; set; }
    /// <summary>
    /// Computed rather than stored. It is true as soon as one core is over, and false for an empty
    /// Cores list, which is what a null ProfileId yields. Because it is getter-only,
    /// System.Text.Json writes it on output and ignores it on input.
    /// </summary>
    public bool Over => Cores.Any(c => c.Over);
    public List<LicenseBudgetCoreDto> Cores { get; set; } = new();
}
