namespace ValbeLia.Services.Licensing;

/// <summary>
/// The result counts of pushing the active license to Quamenia instances.
///
/// <para><paramref name="Attempted"/> is how many instances were contacted. <paramref name="Delivered"/>
/// and <paramref name="Failed"/> split that into instances that accepted it and instances that were
/// unreachable. <paramref name="Skipped"/> counts those already on it, and <paramref name="Total"/> is
/// every instance that should hold a license.</para>
/// </summary>
public sealed record LicensePushOutcome(int Attempted, int Delivered, int Failed, int Skipped, int Total)
{
    /// <summary>No instance was contacted.</summary>
    public static readonly LicensePushOutcome Empty = new(0, 0, 0, 0, 0);
}
