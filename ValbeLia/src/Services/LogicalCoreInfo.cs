namespace ValbeLia.Services;

/// <summary>
/// LogicalCore catalogue for one junction.
///
/// <para><see cref="Instances"/> enumerates every instance coordinating this distributed
/// configuration. The other IDs identify the path from the configuration through the
/// active instance to <see cref="ResolvedJunctionId"/>.</para>
/// </summary>
/// <param name="ConfigurationId">One distributed configuration.</param>
/// <param name="ResolvedJunctionId">The concrete junction payload for that configuration.</param>
/// <param name="ActiveInstanceId">The instance whose junction supplies the payload.</param>
/// <param name="RedundancyClusterId">The redundancy cluster that selected the active instance.</param>
/// <param name="Instances">All instances that coordinate the configuration.</param>
public sealed record LogicalCoreInfo(
    long ConfigurationId,
    long ResolvedJunctionId,
    long ActiveInstanceId,
    long? RedundancyClusterId,
    IReadOnlyList<long> Instances);
