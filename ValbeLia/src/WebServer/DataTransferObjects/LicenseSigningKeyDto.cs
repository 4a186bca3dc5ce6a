/*
 * Sends the public half of the license-signing key to the web client, with Source written as a
 * string rather than a number. From copies each field of a LicenseSigningKeyInfo unchanged and
 * adds the enabled flag.
 */
using System.Text.Json.Serialization;
using ValbeLia.Services.Licensing;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>The public half of the key licenses are signed with, and whether signing is enabled.</summary>
public class LicenseSigningKeyDto
{
    public bool Enabled { get; set; }
    public string KeyId { get; set; } = "";
    public string PublicKeyBase64 { get; set; } = "";
    public string PublicKeyPem { get; set; } = "";
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LicenseSigningKeySource Source { get; set; }
    public long CreatedUnixMs { get; set; }
    public string? PreviousKeyId { get; set; }

    /// <summary>
    /// Enabled comes from the caller, not from the key info, so the key details are filled in even
    /// when signing is off.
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
