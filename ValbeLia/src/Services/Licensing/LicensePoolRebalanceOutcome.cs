namespace ValbeLia.Services.Licensing;

/// <summary>
/// Result of one rebalance: how many pools the planner saw (so a run that found none is told apart from
/// one that planned but moved nothing), how many shares it changed, and what gRPC did about telling the
/// cores.
/// </summary>
public sealed record LicensePoolRebalanceOutcome(int Pools, int Changed, LicensePushOutcome Push)
{
    /// <summary>Nothing was a pool, so there was nothing to plan.</summary>
    public static readonly LicensePoolRebalanceOutcome None = new(0, 0, LicensePushOutcome.Empty);
}
