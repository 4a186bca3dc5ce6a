namespace ValbeLia.Services.Licensing;

/// <summary>
/// The quantities carried by an override code, one for each licence item.
/// </summary>
public sealed record EntitlementOverride(IReadOnlyDictionary<string, int> Quantities)
{
    public string Describe()
    {
        // Items follow code order, and items at zero or absent are left out. Switches show only
        // their name, for example "sip_clients=5, transcription".
        var lines = EntitlementOverrideCode.ItemOrder
            .Where(item => LicenseItems.Get(Quantities, item) > 0)
            .Select(item => LicenseItems.IsSwitch(item) ? item : $"{item}={LicenseItems.Get(Quantities, item)}")
            .ToArray();
        return lines.Length == 0 ? "no items" : string.Join(", ", lines);
    }
}
