namespace ValbeLia.WebServer.DataTransferObjects;

public class PartitionDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsDefault { get; set; }
    public bool IsEnabled { get; set; }
    public int SortOrder { get; set; }
    public List<long> InstanceIds { get; set; } = new();
    public List<string> Tags { get; set; } = new();
    public long? ActiveConfigurationId { get; set; }
    public string? ActiveConfigurationName { get; set; }
    public DateTimeOffset? ActivatedAt { get; set; }
    public int ConfigurationCount { get; set; }
    public int EventCount { get; set; }
    public bool CanWrite { get; set; }
}

/// <summary>
/// Name and InstanceIds are nullable, so an omitted field arrives as null. That lets it be told
/// apart from an empty name or an empty list.
/// </summary>
public class PartitionSaveDto
{
    public string? Name { get; set; }
    public List<long>? InstanceIds { get; set; }

    /// <summary>
    /// Whether the partition is enabled. Defaults to on when the client omits it.
    /// </summary>
    public bool IsEnabled { get; set; } = true;
}

public class PartitionInstancesDto
{
    public List<long> InstanceIds { get; set; } = new();
}

/// <summary>
/// A member an Enable attempt would evict: an instance already active in a
/// different partition, with the active configuration(s) that pull it there.
/// </summary>
public class PartitionInstanceBlockerDto
{
    public long InstanceId { get; set; }
    public string InstanceName { get; set; } = string.Empty;
    public string? FailoverGroup { get; set; }
    /// <summary>
    /// A list because more than one active configuration can pull the same instance into another
    /// partition.
    /// </summary>
    public List<string> Configurations { get; set; } = new();
}

/// <summary>
/// A partition conflict reported to the UI, with a message and the instances
/// that block the requested change.
/// </summary>
public class PartitionConflictDto
{
    public string Message { get; set; } = string.Empty;
    /// <summary>
    /// Starts empty, so a conflict with no blockers serializes as an empty list rather than null.
    /// </summary>
    public List<PartitionInstanceBlockerDto> Blockers { get; set; } = new();
}

/// <summary>One instance advertised over SWMP but not claimed by any partition.</summary>
public class OrphanInstanceDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// An instance active in several partitions at once (equal priorities),
/// reported by the matrix so the UI can offer a resolving priority change.
/// </summary>
public class ActivationConflictDto
{
    /// <summary>
    /// Each row names one instance and one partition, so an instance active in three partitions
    /// yields three rows.
    /// </summary>
    public long InstanceId { get; set; }
    public string InstanceName { get; set; } = string.Empty;
    public long PartitionId { get; set; }
    public string PartitionName { get; set; } = string.Empty;
    public long ConfigurationId { get; set; }
    public string ConfigurationName { get; set; } = string.Empty;
}
