namespace ValbeLia.Services.Licensing;

/// <summary>An instance asked for more than the cluster's pool covers.</summary>
public sealed class LicensePoolException(string message) : Exception(message);

/// <summary>
/// One instance's state under its cluster's licence pool.
/// </summary>
public sealed record LicensePoolMemberStatus(
    long                                     InstanceId,
    string                                   Name,
    bool                                     Reported,
    IReadOnlyDictionary<string, int>         Allocated,
    IReadOnlyDictionary<string, PoolItemUse> Usage);

/// <summary>
/// A logical cluster's licence pool and how its members' shares sit against it.
/// </summary>
public sealed record LicensePoolStatus(
    long                                      ClusterId,
    string                                    ClusterName,
    long                                      ConfigurationId,
    bool                                      IsRunning,
    IReadOnlyDictionary<string, int>          Quantities,
    IReadOnlyDictionary<string, int>          Headroom,
    IReadOnlyList<PoolItemStatus>             Items,
    IReadOnlyList<LicensePoolMemberStatus>    Members);
