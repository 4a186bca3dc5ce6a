using System.Text.Json.Serialization;
using ValbeLia.Services.Licensing;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>The key that signs the licences this core issues, as the Status card shows it: the
/// public half, where it came from, and whether this core signs with it.</summary>
public class LicenseSigningKeyDto
{
    public string KeyId { get; set; } = "";
    public string PublicKeyBase64 { get; set; } = "";
    public string PublicKeyPem { get; set; } = "";
    /// <summary>
    /// Sent by name so the page shows the source as text.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LicenseSigningKeySource Source { get; set; }
    /// <summary>Unix ms, when this key was first created on this core.</summary>
    public long CreatedUnixMs { get; set; }
    /// <summary>The key this one replaced, when there was one.</summary>
    public string? PreviousKeyId { get; set; }
    /// <summary>Whether this core signs with this key.</summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Enabled is passed in separately because the key info does not hold it.
    /// </summary>
    public static LicenseSigningKeyDto From(LicenseSigningKeyInfo info, bool enabled) => new()
    {
        Enabled = enabled,
        KeyId = info.KeyId,
        PublicKeyBase64 = info.PublicKeyBase64,
        PublicKeyPem = info.PublicKeyPem,
        Source = info.Source,
        CreatedUnixMs = info.CreatedUnixMs,
        PreviousKeyId = info.PreviousKeyId
    };
}
