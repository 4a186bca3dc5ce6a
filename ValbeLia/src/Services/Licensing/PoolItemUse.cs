namespace ValbeLia.Services.Licensing;

/// <summary>What one product actually uses of an item: licensed activations, demo runs outside a reservation,
/// and whether it refused one outright because nothing licensed was free.</summary>
public sealed record PoolItemUse(int UsedLicensed, int UsedDemo, bool RefusedRecently)
{
    /// <summary>Licensed plus demo.</summary>
    public int InUse => UsedLicensed + UsedDemo;
}
