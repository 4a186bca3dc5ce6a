using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// A two-node cluster on the wire: three member instances of one
/// configuration — the active slot, the standby slot, and the witness.
/// </summary>
public class RedundancyClusterDto
{
    public long Id { get; set; }
    /// <summary>
    /// Name and VirtualIp have no initializer, so they are null unless set. For VirtualIp it is the
    /// empty string that means no VIP.
    /// </summary>
    public string? Name { get; set; }
    /// <summary>
    /// Active, standby and witness are three member instances of the same configuration, so the
    /// three ids are expected to differ.
    /// </summary>
    public long ActiveInstanceId { get; set; }
    public long StandbyInstanceId { get; set; }
    public long WitnessInstanceId { get; set; }

    /// <summary>
    /// Virtual IP the active slot holds while it serves. Empty = no VIP.
    /// </summary>
    public string? VirtualIp { get; set; }

    /// <summary>
    /// How long a newly-active core holds the output failsafe open before
    /// unmuting — long enough for PTP to lock and the downstream receiver to
    /// sync. Zero disables the auto-release: the core stays muted until
    /// un-muted manually.
    /// </summary>
    public int HoldMs { get; set; } = 2000;
}

public class RedundancyClustersDto
{
    public long ConfigurationId { get; set; }
    /// <summary>
    /// Starts empty, so a configuration with no clusters serializes as an empty list.
    /// </summary>
    public List<RedundancyClusterDto> Clusters { get; set; } = [];

    public int Remaining { get; set; }
}

/// <summary>
/// Import check result: each CA-served pair that would shadow its own active
/// cores onto the standby node. Empty list = import proceeds silently.
/// </summary>
public class RedundancyCaWarningDto
{
    public List<string> OwnCaCores { get; set; } = [];
}

/// <summary>
/// Live redundancy state per instance. Role null (and empty cluster name) for
/// backup instances, which run no coordinator.
/// </summary>
public class InstanceRedundancyRoleDto
{
    public RedundancyRole? Role { get; set; }
    public long? ClusterId { get; set; }
    public string ClusterName { get; set; }
    public long? PrimaryInstanceId { get; set; }
    public string PrimaryName { get; set; }
}

/// <summary>
/// Master matrix column: which member instance currently serves a cluster.
/// "Moved" flags active != PrimaryInstanceId. ClusterId/name are null for an
/// active core outside any cluster.
/// </summary>
public class ActiveRedundancyCoreDto
{
    public long? ClusterId { get; set; }
    public string ClusterName { get; set; }
    public long ActiveInstanceId { get; set; }
    public string ActiveName { get; set; }
    /// <summary>
    /// Set when ActiveInstanceId differs from the cluster's primary. With primary 12 served by
    /// instance 15 it is true; served by 12 it is false.
    /// </summary>
    public bool Moved { get; set; }
}
