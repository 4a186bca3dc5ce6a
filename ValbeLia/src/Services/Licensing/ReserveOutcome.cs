namespace ValbeLia.Services.Licensing;

/// <summary>Whether a reservation on one product can be met, and if not, which item it cannot.</summary>
public sealed record ReserveOutcome(bool Ok, string? Item, int Needed, int Available)
{
    /// <summary>
    /// Shared result for a reservation that can be met; item, needed and available unused.
    /// </summary>
    public static readonly ReserveOutcome Success = new(true, null, 0, 0);
}
