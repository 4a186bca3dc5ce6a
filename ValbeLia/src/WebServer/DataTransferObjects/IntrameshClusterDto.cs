using ValbeLia.Models.Enums;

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

    /// <summary>Whether this core's licence allocation carries Encryption (ML-KEM).</summary>
    public bool EncryptionLicensed { get; set; }

    /// <summary>The redundancy cluster this core is in, if any, and its role there (Active, Standby, Witness).</summary>
    public long? RedundancyClusterId { get; set; }
    public string? RedundancyClusterName { get; set; }
    public string? RedundancyRole { get; set; }

    /// <summary>Only a redundancy active, or a core in no redundancy cluster, can be picked.</summary>
    public bool Selectable { get; set; }
}

public class IntrameshClustersDto
{
    /// <summary>The configuration being edited.</summary>
    public long ConfigurationId { get; set; }

    /// <summary>The cores each cluster can choose from.</summary>
    public List<IntrameshClusterCoreDto> Cores { get; set; } = [];

    public List<IntrameshClusterDto> Clusters { get; set; } = [];

    public List<IntrameshRedundancyMemberDto> RedundancyClusters { get; set; } = [];
}

/// <summary>A redundancy cluster of the configuration, with the intramesh cluster its active core is in.</summary>
public class IntrameshRedundancyMemberDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public long ActiveInstanceId { get; set; }
    public long StandbyInstanceId { get; set; }
    public long WitnessInstanceId { get; set; }
    public long? ClusterId { get; set; }
}

/// <summary>
/// One intramesh cluster of a configuration: its member cores (and the redundancy clusters they stand for),
/// its audio encryption, whether every member is licensed for it, and how many global party lines, panel users
/// and roles it carries.
/// </summary>
public class IntrameshClusterDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<long> InstanceIds { get; set; } = [];
    public List<long> RedundancyClusterIds { get; set; } = [];
    public IntrameshAudioEncryption AudioEncryption { get; set; }
    public bool EncryptionAvailable { get; set; }
    public int GlobalPartyLineCount { get; set; }
    public int GlobalPanelUserCount { get; set; }
    public int GlobalRoleCount { get; set; }
}

/// <summary>
/// Name and InstanceIds have no defaults, so either can arrive null when the request body omits it.
/// </summary>
public class SaveIntrameshClusterDto
{
    /// <summary>
    /// Has no initializer, unlike the other DTOs, so readers must allow for null.
    /// </summary>
    public string? Name { get; set; }
    public List<long>? InstanceIds { get; set; }
    public List<long>? RedundancyClusterIds { get; set; }
    public IntrameshAudioEncryption? AudioEncryption { get; set; }
}

/// <summary>
/// The body of a request that switches the feature on or off.
/// </summary>
public class IntrameshEnabledDto
{
    public bool Enabled { get; set; }
}
