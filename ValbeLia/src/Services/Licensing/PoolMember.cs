namespace ValbeLia.Services.Licensing;

/// <summary>What is allocated to, and actually used by, one product instance.</summary>
public sealed record PoolMember(
    long InstanceId,
    string Name,
    IReadOnlyDictionary<string, int> Allocated,
    IReadOnlyDictionary<string, PoolItemUse> Usage);
