namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// One core a cluster may pick from; a null ClusterId means it is not yet in any cluster.
/// </summary>
public class IntrameshClusterCoreDto
{
    /// <summary>The core's SignalFire instance id.</summary>
    public long InstanceId { get; set; }

    public string Name { get; set; } = string.Empty;

    /// <summary>Whether this core holds a licence.</summary>
    public bool Licensed { get; set; }

    /// <summary>The cluster this core already belongs to, if any.</summary>
    public long? ClusterId { get; set; }
}

public class IntrameshClustersDto
{
    /// <summary>The configuration being edited.</summary>
    public long ConfigurationId { get; set; }

    /// <summary>The cores each cluster can choose from.</summary>
    public List<IntrameshClusterCoreDto> Cores { get; set; } = [];

    public List<IntrameshClusterDto> Clusters { get; set; } = [];
}

/// <summary>
/// Name and InstanceIds have no defaults, so either can arrive null when the request body omits it.
/// </summary>
public class SaveIntrameshClusterDto
{
    /// <summary>
    /// Has no initializer, unlike the other DTOs, so readers must allow for null.
    /// </summary>
    public string Name { get; set; }
    public List<long> InstanceIds { get; set; }
}

/// <summary>
/// The body of a request that switches the feature on or off.
/// </summary>
public class IntrameshEnabledDto
{
    public bool Enabled { get; set; }
}
