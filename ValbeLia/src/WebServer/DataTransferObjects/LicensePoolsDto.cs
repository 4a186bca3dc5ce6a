using System.Text.Json.Serialization;

namespace ValbeLia.WebServer.DataTransferObjects;

using LP = ValbeLia.Services.Licensing.PoolPressure;

/// <summary>One licence pool of a configuration: the cluster it serves, its quantities and
/// headroom, the plan per item and what each member core holds and uses.</summary>
public class LicensePoolDto
{
    public long ClusterId { get; set; }
    public string ClusterName { get; set; } = "";
    public long ConfigurationId { get; set; }
    public bool IsRunning { get; set; }
    public Dictionary<string, int> Quantities { get; set; } = new();
    public Dictionary<string, int> Headroom { get; set; } = new();
    public List<LicensePoolItemDto> Items { get; set; } = new();
    public List<LicensePoolMemberDto> Members { get; set; } = new();
}

/// <summary>The shared allocation view: per item, its pool, held, used, free, its pressure and its
/// shortfall.</summary>
public class LicensePoolItemDto
{
    public string Item { get; set; } = "";
    public int Pool { get; set; }
    public int Allocated { get; set; }
    public int InUse { get; set; }
    public int Free { get; set; }
    /// <summary>
    /// Sent by name rather than number, so the page compares strings.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LP Pressure { get; set; }
    public int Shortfall { get; set; }
}

/// <summary>One member of the allocation view, with what it is currently allocated and what it is
/// currently using. Reported is false for a core that has not yet answered, in which case what it
/// holds is not known.</summary>
public class LicensePoolMemberDto
{
    public long InstanceId { get; set; }
    public string Name { get; set; } = "";
    /// <summary>
    /// Keyed by item name. When Reported is false these maps say nothing about what the core holds.
    /// </summary>
    public Dictionary<string, int> Allocated { get; set; } = new();
    public Dictionary<string, int> InUse { get; set; } = new();
    public bool Reported { get; set; }
}

/// <summary>A save of the whole allocation of one cluster, and its headroom.</summary>
public class SaveLicensePoolDto
{
    /// <summary>Item-by-item quantities.</summary>
    public Dictionary<string, int> Quantities { get; set; } = new();

    /// <summary>How much headroom to hold above each in-use load, by item.</summary>
    public Dictionary<string, int>? Headroom { get; set; }
}

/// <summary>What one re-plan of a cluster's pools did.</summary>
public class LicensePoolRebalanceDto
{
    /// <summary>
    /// Counts from one re-plan: pools considered, allocations changed, and deliveries that
    /// succeeded or failed.
    /// </summary>
    public int Pools { get; set; }
    public int Changed { get; set; }
    public int Delivered { get; set; }
    public int Failed { get; set; }
}
