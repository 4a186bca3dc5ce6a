namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// The license key the admin panel stores for a core. Unless the real key is
/// returned, <see cref="MaskedKey"/> carries just enough to recognise the key.
/// </summary>
public sealed class ConfiguredLicenseKeyDto
{
    /// <summary>
    /// Whether a key is stored at all; the key text fields can still be null.
    /// </summary>
    public bool HasKey { get; set; }

    public string? MaskedKey { get; set; }

    /// <summary>The plaintext key; only present when revealed.</summary>
    public string? Key { get; set; }

    public string? ProductKey { get; set; }
}
