using System.Text.Json.Serialization;
using ValbeLia.Services.Licensing;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>One licence profile, as the page needs it: the name, whether it is the one currently
/// in effect, the configuration (if any) it is active for, how many configurations use it, and
/// when it was activated.</summary>
public class LicenseProfileDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    /// <summary>
    /// Null when the profile is not active for any configuration.
    /// </summary>
    public long? ActiveConfigurationId { get; set; }
    public string? ActiveConfigurationName { get; set; }
    public int ConfigurationCount { get; set; }
    public DateTimeOffset? ActivatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
}

/// <summary>Creating a profile — blank, or copied from another.</summary>
public class CreateLicenseProfileDto
{
    public string? Name { get; set; }
    /// <summary>
    /// Null creates a blank profile; otherwise the new profile copies the given one.
    /// </summary>
    public long? CopyFromProfileId { get; set; }
}

public class RenameLicenseProfileDto
{
    public string? Name { get; set; }
}

/// <summary>One core's share of a profile: its SignalFire instance id, its name, its gRPC
/// address, and what the profile allocates it for each pool item, by item name.</summary>
public class LicenseProfileCoreAllocationDto
{
    public long InstanceId { get; set; }
    public string? Name { get; set; }
    public string? GrpcUri { get; set; }
    /// <summary>
    /// Items the profile does not allocate for this core are missing from the map, not zero.
    /// </summary>
    public IReadOnlyDictionary<string, int> Quantities { get; set; } = new Dictionary<string, int>();
}

/// <summary>What one core is doing right now. <see cref="RunningConfigurationName"/> is the name
/// of the configuration the core is currently running, or null when it runs none.</summary>
public class LicenseProfileCoreStateDto
{
    public long InstanceId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Null means the core runs no configuration, so activating would not have to stop anything on
    /// it.
    /// </summary>
    public string? RunningConfigurationName { get; set; }
}

/// <summary>What activating a profile would do, before it is done: the cores that would have to
/// stop a configuration first (<see cref="Stopping"/>), the cores that are offline
/// (<see cref="Offline"/>) and the cores that are in failover (<see cref="InFailover"/>).</summary>
public class LicenseProfileActivationPreviewDto
{
    public long ProfileId { get; set; }
    public string ProfileName { get; set; } = string.Empty;
    public List<LicenseProfileCoreStateDto> Stopping { get; set; } = new();
    /// <summary>
    /// Offline and InFailover hold core names only, without instance ids.
    /// </summary>
    public List<string> Offline { get; set; } = new();
    public List<string> InFailover { get; set; } = new();
}

/// <summary>What <c>activate</c> did: how many configurations were stopped first, the cores
/// that would not stop them (<see cref="NotStopped"/>), and <see cref="Push"/>, the outcome of
/// delivering the new licences.</summary>
public class LicenseProfileActivationDto
{
    public int Stopped { get; set; }
    /// <summary>
    /// Names of cores that kept their configuration running when asked to stop it.
    /// </summary>
    public List<string> NotStopped { get; set; } = new();
    public LicensePushResultDto Push { get; set; } = new();
}

/// <summary>One pool item of one licence: what is planned, what is in use right now, what is left,
/// and whether the in-use load is above what is planned.</summary>
public class LicenseBudgetItemDto
{
    public string Item { get; set; } = string.Empty;
    public int Allocated { get; set; }
    public int Used { get; set; }
    public int Remaining { get; set; }
    /// <summary>
    /// True when Used exceeds Allocated; Remaining can then go negative. For example, 10 allocated
    /// and 12 used gives -2.
    /// </summary>
    public bool Over { get; set; }
}

/// <summary>One core's budget. <see cref="JunctionId"/> is the listener junction the load is
/// measured at.</summary>
public class LicenseBudgetCoreDto
{
    public long InstanceId { get; set; }
    public long JunctionId { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<LicenseBudgetItemDto> Items { get; set; } = new();
    /// <summary>
    /// Whether any item on this core is over its budget.
    /// </summary>
    public bool Over { get; set; }
}

/// <summary>The whole licence budget page: one row per core with what is planned against what is
/// in use. <see cref="ProfileName"/> and <see cref="IsActiveProfile"/> say which licence profile
/// the planned figures come from.</summary>
public class LicenseBudgetDto
{
    public long ConfigurationId { get; set; }
    public bool IsActiveConfiguration { get; set; }
    /// <summary>
    /// Null when the configuration has no profile, and then the planned figures have no source.
    /// </summary>
    public long? ProfileId { get; set; }
    public string? ProfileName { get; set; }
    public bool IsActiveProfile { get; set; }
    public List<LicenseBudgetCoreDto> Cores { get; set; } = new();
    /// <summary>
    /// Computed on every read and serialised as well; with no cores it is false.
    /// </summary>
    public bool Over => Cores.Any(c => c.Over);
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
    public static LicensePushResultDto From(LicensePushOutcome outcome) => new()
    {
        Attempted = outcome.Attempted,
        Delivered = outcome.Delivered,
        Failed = outcome.Failed,
        Skipped = outcome.Skipped,
        Total = outcome.Total
    };
}
