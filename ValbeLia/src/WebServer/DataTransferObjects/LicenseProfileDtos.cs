namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>One of the admin's saved license assignment profiles.
/// <see cref="ActiveConfigurationIds"/> is the subset of the admin's configurations
/// currently enabled as a group by this profile; the config count the singular
/// <c>SetAccountConfigurations</c> sync pushes and the per-core set it replaces
/// come from that union. Exactly one profile per admin is active at a time.</summary>
public class LicenseProfileDto
{
    /// <summary>
    /// Name defaults to an empty string, so a profile without a name serializes as "" rather than
    /// null.
    /// </summary>
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>Whether this profile is the admin's active one — its enabled
    /// configurations are the ones the account sync carries. See the active-profile
    /// rule on FeatureLicenseAdministration.AdministrationController.ActivateProfile.</summary>
    public bool IsActive { get; set; }
    public List<long> ActiveConfigurationIds { get; set; } = new();
    /// <summary>Convenience for list rows; null when the profile's set is empty.</summary>
    public string? ActiveConfigurationName { get; set; }
    public int ConfigurationCount { get; set; }
    public DateTimeOffset? ActivatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
}

/// <summary>
/// Request body for creating a profile. Both fields are nullable, so a body that omits them still
/// binds. A null CopyFromProfileId means nothing is cloned. A null or blank Name has to be dealt
/// with by whoever consumes this DTO.
/// </summary>
public class CreateLicenseProfileDto
{
    public string? Name { get; set; }
    /// <summary>Optional profile to clone the config selection + core assignments from.</summary>
    public long? CopyFromProfileId { get; set; }
}

/// <summary>
/// Request body for a rename. Name is nullable for the same reason as on CreateLicenseProfileDto.
/// </summary>
public class RenameLicenseProfileDto
{
    public string? Name { get; set; }
}

/// <summary>One core of a profile with its read-only license bucket — the refreshed
/// cores list the profile editor renders the config toggle columns from.</summary>
public class LicenseProfileCoreAllocationDto
{
    public long InstanceId { get; set; }
    public string? Name { get; set; }
    public string? GrpcUri { get; set; }
    /// <summary>Concrete IWebLicenseQuantities code → count allocated.</summary>
    public IReadOnlyDictionary<string, int> Quantities { get; set; } = new Dictionary<string, int>();
}

/// <summary>A profile's allocation panel payload: the account license per item code,
/// the core set and what remains unassigned —
/// assigned totals are computed over the union of the profile's config sets.</summary>
public class LicenseProfileAllocationsDto
{
    public long ProfileId { get; set; }
    /// <summary>
    /// Keyed per item code, the same as Assigned and Remaining. It starts empty, so an account
    /// without licensed items sends {}.
    /// </summary>
    public IReadOnlyDictionary<string, int> Licensed { get; set; } = new Dictionary<string, int>();
    /// <summary>Concrete code → total assigned across the profile's cores. Units,
    /// units+embedded and units+pix amounts are all distinct concrete codes that
    /// TOGETHER spend the account "units" allowance, so the real spend per base
    /// item is the sum over Base(code) == item — summing only the bare "units"
    /// code hides the page-PIX amounts and lets the allowance combo over-assign.</summary>
    public IReadOnlyDictionary<string, int> Assigned { get; set; } = new Dictionary<string, int>();
    public IReadOnlyDictionary<string, int> Remaining { get; set; } = new Dictionary<string, int>();
    public List<LicenseProfileCoreAllocationDto> Cores { get; set; } = new();
}

/// <summary>Per-core outcome counts of a license push delivery attempt (profile switch
/// or budget save). Failed/skipped cores keep their last license — the heartbeat
/// mismatch correction re-delivers once reachable.</summary>
public class LicensePushResultDto
{
    public int Attempted { get; set; }
    public int Delivered { get; set; }
    public int Failed { get; set; }
    public int Skipped { get; set; }
    public int Total { get; set; }

    /// <summary>
    /// Copies each count by name. A count added to LicensePushOutcome stays invisible to clients
    /// until it is mapped here too.
    /// </summary>
    public static LicensePushResultDto From(Services.Licensing.LicensePushOutcome outcome) => new()
    {
        Attempted = outcome.Attempted,
        Delivered = outcome.Delivered,
        Failed = outcome.Failed,
        Skipped = outcome.Skipped,
        Total = outcome.Total
    };
}

/// <summary>Activation preview state for one core. <see cref="RunningConfigurationName"/>
/// is set only for cores that will actually be stopped (the core's current configuration).</summary>
public class LicenseProfileCoreStateDto
{
    public long InstanceId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? RunningConfigurationName { get; set; }
}

public class LicenseProfileActivationPreviewDto
{
    public long ProfileId { get; set; }
    public string ProfileName { get; set; } = string.Empty;
    /// <summary>Reachable cores to stop before the switch (don't currently run the
    /// admin's new active configuration).</summary>
    public List<LicenseProfileCoreStateDto> Stopping { get; set; } = new();
    /// <summary>Cores that are not reachable.</summary>
    public List<string> Offline { get; set; } = new();
    /// <summary>Cores whose CoreCare account is in a failover state.</summary>
    public List<string> InFailover { get; set; } = new();
}

/// <summary>Outcome of <c>POST profiles/{id}/activate</c>. <see cref="NotStopped"/>
/// lists stop failures (the switch proceeds regardless).</summary>
public class LicenseProfileActivationDto
{
    public int Stopped { get; set; }
    public List<string> NotStopped { get; set; } = new();
    /// <summary>
    /// Starts as a DTO with every count at zero, so a response without push counts still carries a
    /// complete, all-zero Push object rather than null.
    /// </summary>
    public LicensePushResultDto Push { get; set; } = new();
}
