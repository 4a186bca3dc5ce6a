using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using ValbeLia.Models;

namespace ValbeLia;

/// <summary>
/// The administrator's copy of a stream's cryptographic material: redacting it for display
/// and putting what it withheld back when a form configuration is saved.
/// </summary>
/// <remarks>
/// <para>
/// Stream settings and the direct-out destinations are JSON columns written whole, so
/// "keep what you were shown" cannot be implemented by a save that only carries changed
/// fields. Redaction removes the secret keys and leaves a flag saying one was set.
/// </para>
/// <para>
/// A pairing code is a shared secret for the pairing identity it names, so redaction
/// replaces it with that identity (safe to show, and the marker the administrator needs)
/// and restoration treats the identity as proof of ownership.
/// </para>
/// </remarks>
public static class StreamSecrets
{
    // Every secret-bearing field of stream security.
    private static readonly string[] SecurityFields = ["key", "passphrase", "pairingCode"];

    /// <summary>True when the member is one of the stream-security fields.</summary>
    public static bool IsSecurityProperty(string name) => name.EndsWith("SecurityJson", StringComparison.Ordinal);

    /// <summary>True when the member is one of the SRT settings fields.</summary>
    public static bool IsSrtProperty(string name) => name.EndsWith("SrtSettingsJson", StringComparison.Ordinal);

    /// <summary>True when the member is the DIRECT OUT list.</summary>
    public static bool IsDirectOutProperty(string name) => name == "DirectOutDestinationsJson";

    /// <summary>
    /// Stream security with every secret removed, carrying a flag for each field that held
    /// one. A pairing identity and a marker the secret has been set are not secrets.
    /// </summary>
    public static string RedactSecurity(string json)
    {
        var node = Parse(json);
        if (node is null)
            return json;

        var held = false;
        // Read the pairing code before the loop below removes it. The identity it names is shown
        // in its place, so the administrator can tell which pairing is set without seeing the
        // code.
        if (Text(node, "pairingCode") is { } code && DecodePairingCode(code) is { } pairing)
            node["pairingId"] = pairing.PairingId;

        // Every secret field is removed, even an empty one, but only a non-empty one counts as
        // held.
        foreach (var field in SecurityFields)
        {
            if (!string.IsNullOrEmpty(Text(node, field)))
                held = true;
            node.Remove(field);
        }

        // The flag is written only when a secret existed. Without it the posted form cannot ask
        // for the stored secret back.
        if (held)
            node["keySet"] = true;
        return node.ToJsonString();
    }

    /// <summary>SRT settings with the passphrase removed and a flag set in its place.</summary>
    public static string RedactSrt(string json)
    {
        var node = Parse(json);
        if (node is null)
            return json;

        if (!string.IsNullOrEmpty(Text(node, "passphrase")))
            node["passphraseSet"] = true;
        // The passphrase is removed even when empty, so the flag alone tells whether one was set.
        node.Remove("passphrase");
        return node.ToJsonString();
    }

    /// <summary>Every DIRECT OUT destination with its nested stream security redacted.</summary>
    public static string RedactDirectOuts(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return json;

        var destinations = DirectOutDestination.Parse(json);
        if (destinations.Count == 0)
            return json;

        foreach (var destination in destinations)
        {
            destination.SrtSettingsJson = RedactSrt(destination.SrtSettingsJson);
            destination.SecurityJson = RedactSecurity(destination.SecurityJson);
        }
        return JsonSerializer.Serialize(destinations);
    }

    /// <summary>Redacts the property the member belongs to, whatever it shapes. Other properties pass through unchanged.</summary>
    public static string Redact(string property, string json) =>
        IsSecurityProperty(property) ? RedactSecurity(json)
            : IsSrtProperty(property) ? RedactSrt(json)
            : IsDirectOutProperty(property) ? RedactDirectOuts(json)
            : json;

    /// <summary>True when the posted value carries a secure flag while withholding the secret itself.</summary>
    public static bool NeedsRestore(string property, string json)
    {
        // A list needs restoring when any one destination flags a withheld secret in either of its
        // two columns.
        if (IsDirectOutProperty(property))
            return DirectOutDestination.Parse(json)
                .Any(d => NeedsRestore(nameof(DirectOutDestination.SecurityJson), d.SecurityJson)
                       || NeedsRestore(nameof(DirectOutDestination.SrtSettingsJson), d.SrtSettingsJson));

        var node = Parse(json);
        if (node is null)
            return false;

        // Restore only when the flag is present and every secret field is empty. A secret the
        // administrator has just typed wins over the stored one.
        if (IsSecurityProperty(property))
            return Flag(node, "keySet") && SecurityFields.All(f => string.IsNullOrEmpty(Text(node, f)));

        return IsSrtProperty(property) && Flag(node, "passphraseSet")
            && string.IsNullOrEmpty(Text(node, "passphrase"));
    }

    /// <summary>Dispatches by the member's shape. Properties without secrets pass through unchanged.</summary>
    public static string Restore(string property, string? incoming, string? stored) =>
        IsSecurityProperty(property) ? RestoreSecurity(incoming, stored)
            : IsSrtProperty(property) ? RestoreSrt(incoming, stored)
            : IsDirectOutProperty(property) ? RestoreDirectOuts(incoming, stored)
            : incoming!;

    /// <summary>
    /// Stream security with its held secrets put back. The stored mechanism and key trust are
    /// required to match: these are parameters of the existing key, and anything else is an
    /// editor confusing itself, which must not be allowed to pass the stored secret off as
    /// a credential for something chosen in its place.
    /// </summary>
    public static string RestoreSecurity(string? incoming, string? stored)
    {
        // Text that needs no restoring is returned exactly as posted.
        if (!NeedsRestore(nameof(DirectOutDestination.SecurityJson), incoming!))
            return incoming!;

        // The null-forgiving operator holds here: a restore is only needed after the same text has
        // parsed as an object.
        var node = Parse(incoming!)!;
        // These two markers exist only for display and are never written back.
        node.Remove("keySet");
        node.Remove("pairingId");

        var held = Parse(stored);
        // A missing trust compares equal to an empty one on both sides. On any mismatch no secret
        // is copied and the flag is still dropped, so the result carries no secret.
        if (held is not null
            && Text(held, "encryption") == Text(node, "encryption")
            && (Text(held, "trust") ?? "") == (Text(node, "trust") ?? ""))
        {
            foreach (var field in SecurityFields)
            {
                // All three fields are copied back when present, not only the one the mechanism
                // uses.
                if (Text(held, field) is { Length: > 0 } stored2)
                    node[field] = stored2;
            }
        }
        return node.ToJsonString();
    }

    /// <summary>SRT settings with the held passphrase put back.</summary>
    public static string RestoreSrt(string? incoming, string? stored)
    {
        if (!NeedsRestore(nameof(DirectOutDestination.SrtSettingsJson), incoming!))
            return incoming!;

        // Parsing cannot fail here, for the same reason as in RestoreSecurity.
        var node = Parse(incoming!)!;
        node.Remove("passphraseSet");

        var held = Parse(stored);
        if (held is not null && Text(held, "passphrase") is { Length: > 0 } stored2)
            node["passphrase"] = stored2;
        return node.ToJsonString();
    }

    /// <summary>
    /// Each destination's secure flags against the stored secrets at the same address and
    /// port. A destination is identified by those two fields; a flag with no counterpart
    /// keeps nothing.
    /// </summary>
    public static string RestoreDirectOuts(string? incoming, string? stored)
    {
        if (!NeedsRestore("DirectOutDestinationsJson", incoming!))
            return incoming!;

        var posted = DirectOutDestination.Parse(incoming!);
        var prior = DirectOutDestination.Parse(stored);
        foreach (var destination in posted)
        {
            // The first stored destination with the same address and port is used. With no match
            // the stored side is null, so the flags are dropped and no secret comes back.
            var match = prior.FirstOrDefault(p => p.IpAddress == destination.IpAddress && p.Port == destination.Port);
            destination.SecurityJson = RestoreSecurity(destination.SecurityJson, match?.SecurityJson);
            destination.SrtSettingsJson = RestoreSrt(destination.SrtSettingsJson, match?.SrtSettingsJson);
        }
        return JsonSerializer.Serialize(posted);
    }

    // ----- Validation -----

    /// <summary>
    /// The reason stream security JSON is unacceptable, or null if it is fine. Checks the
    /// shape the listener will parse rather than whatever the editor used to produce it.
    /// </summary>
    public static string? ValidateSecurity(string? json)
    {
        // Empty text means no stream security, and that is accepted.
        if (string.IsNullOrWhiteSpace(json))
            return null;

        JsonObject? node;
        try
        {
            node = JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException exception)
        {
            return $"Invalid stream security: {exception.Message}";
        }
        if (node is null)
            return "Invalid stream security: not a JSON object";

        // A missing mechanism is treated as no encryption.
        var encryption = Text(node, "encryption") ?? "STREAM_ENCRYPTION_NONE";
        var keySet = Flag(node, "keySet");
        switch (encryption)
        {
            case "STREAM_ENCRYPTION_NONE":
                return null;
            case "STREAM_ENCRYPTION_AES256":
                // A key takes precedence. A passphrase is checked only when no key is given.
                if (Text(node, "key") is { Length: > 0 } key)
                {
                    return ParseKey(key) is null
                        ? "The AES-256 key must be 43 base64url or 64 hex characters."
                        : null;
                }
                if (Text(node, "passphrase") is { Length: > 0 } passphrase)
                {
                    return passphrase.Length < MinPassphraseLength
                        ? $"The encryption passphrase needs at least {MinPassphraseLength} characters."
                        : null;
                }
                // The flag stands in for a withheld secret, since a redacted form is posted back
                // without it.
                return keySet
                    ? null
                    : "AES-256 needs a key or a passphrase.";
            case "STREAM_ENCRYPTION_MLKEM":
                // A missing trust means same-admin, which needs no further field.
                var trust = Text(node, "trust") ?? "STREAM_KEY_TRUST_SAME_ADMIN";
                switch (trust)
                {
                    case "STREAM_KEY_TRUST_SAME_ADMIN":
                        return null;
                    case "STREAM_KEY_TRUST_PAIRING":
                        if (Text(node, "pairingCode") is { Length: > 0 } code)
                            return DecodePairingCode(code) is null
                                ? $"The pairing code is not valid (it starts with {PairingCodePrefix})."
                                : null;
                        return keySet
                            ? null
                            : "ML-KEM pairing needs a pairing code.";
                    // The fingerprint is never redacted, so no flag can stand in for it.
                    case "STREAM_KEY_TRUST_PARTNER_CERTIFICATE":
                        return string.IsNullOrWhiteSpace(Text(node, "partnerFingerprint"))
                            ? "ML-KEM with a partner certificate needs the partner's fingerprint."
                            : null;
                    default:
                        return "Unknown key trust for ML-KEM.";
                }
            default:
                return "Unknown stream encryption.";
        }
    }

    /// <summary>
    /// The encryption method a stream security names, "AES256", "MLKEM" or null where it
    /// names none.
    /// </summary>
    public static string? Method(string? json) =>
        Parse(json) is { } node
            ? Text(node, "encryption") switch
            {
                "STREAM_ENCRYPTION_AES256" => "AES256",
                "STREAM_ENCRYPTION_MLKEM" => "MLKEM",
                _ => null
            }
            : null;

    /// <summary>True when a stream security describes an encrypted stream.</summary>
    public static bool Encrypts(string? json) =>
        Parse(json) is { } node && (Text(node, "encryption") ?? "STREAM_ENCRYPTION_NONE") != "STREAM_ENCRYPTION_NONE";

    /// <summary>Parses a JSON object, or null when the text is empty, invalid or not an object.</summary>
    private static JsonObject? Parse(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return null;

        try
        {
            return JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Reads a string field of an object, or null when it is absent or not a string.</summary>
    private static string? Text(JsonObject node, string field) =>
        node.TryGetPropertyValue(field, out var value) && value is JsonValue v
        && v.TryGetValue<string>(out var text)
            ? text
            : null;

    /// <summary>Reads a boolean field of an object, false when it is absent or not one.</summary>
    private static bool Flag(JsonObject node, string field) =>
        node.TryGetPropertyValue(field, out var value) && value is JsonValue v
        && v.TryGetValue<bool>(out var flag)
        && flag;

    /// <summary>
    /// Raw key bytes from text the administrator typed. 64 hex characters are 32 bytes,
    /// otherwise the field is base64url that must decode to 32 bytes.
    /// </summary>
    public static byte[]? ParseKey(string text)
    {
        text = text.Trim();
        // 64 hex digits decode to exactly 32 bytes. Anything else is tried as base64url, where 43
        // unpadded characters carry 258 bits and yield 32 bytes.
        if (text.Length == 64 && text.All(Uri.IsHexDigit))
            return Convert.FromHexString(text);

        var bytes = FromBase64Url(text);
        // Any decoded length other than KeyBytes is rejected, so 31 or 33 bytes fail.
        return bytes is null || bytes.Length != KeyBytes ? null : bytes;
    }

    /// <summary>Generates a base64url key sized for AES-256.</summary>
    public static string GenerateKey() =>
        Base64Url(RandomNumberGenerator.GetBytes(KeyBytes));

    /// <summary>The prefix distinguishing a pairing code from an endpoint or a key.</summary>
    public const string PairingCodePrefix = "ather-stream-v1:";

    /// <summary>The shared pairing identity's length in bytes.</summary>
    public const int PairingIdBytes = 16;

    /// <summary>The pairing connection key's length in bytes, a 256-bit connection key.</summary>
    public const int KeyBytes = 32;

    /// <summary>
    /// A pairing code: the endpoint the partner connects to, the shared identity that names
    /// this pairing, and the full code text.
    /// </summary>
    public sealed record PairingCode(string Endpoint, string PairingId, string Code);

    /// <summary>The shortest encryption passphrase accepted.</summary>
    public const int MinPassphraseLength = 10;

    /// <summary>
    /// A pairing code carrying a fresh connection key. Denoting the endpoint makes the pair
    /// self-contained: the two halves connect directly, with no service between them.
    /// </summary>
    public static PairingCode NewPairingCode(string endpoint)
    {
        var address = System.Text.Encoding.UTF8.GetBytes(endpoint.Trim());
        // The limit is counted in UTF-8 bytes, not characters, because the length must fit in the
        // single byte that follows.
        if (address.Length is 0 or > 255)
            throw new ArgumentException("The key exchange endpoint must be 1 to 255 bytes.", nameof(endpoint));

        var id = RandomNumberGenerator.GetBytes(PairingIdBytes);
        var key = RandomNumberGenerator.GetBytes(KeyBytes);

        // Layout: version 1, endpoint length, endpoint, 16-byte identity, 32-byte key. For a
        // 9-byte endpoint this is 2+9+16+32 = 59 bytes, which encodes to 79 base64url characters.
        var body = new List<byte> { 1, (byte)address.Length };
        body.AddRange(address);
        body.AddRange(id);
        body.AddRange(key);

        var code = PairingCodePrefix + Base64Url(body.ToArray());
        // This clears the raw key buffer. From here the key exists only inside the encoded code
        // text.
        CryptographicOperations.ZeroMemory(key);
        // The identity is 16 bytes, which encode to 22 base64url characters.
        return new(endpoint.Trim(), Base64Url(id), code);
    }

    /// <summary>
    /// Reads a pairing code produced by NewPairingCode, or null when the text is not one or
    /// is too short to be trusted with an identity.
    /// </summary>
    public static PairingCode? DecodePairingCode(string text)
    {
        text = text.Trim();
        if (!text.StartsWith(PairingCodePrefix, StringComparison.Ordinal))
            return null;

        var body = FromBase64Url(text[PairingCodePrefix.Length..]);
        // Only version 1 is read. Checking the length first keeps the byte indexes in range.
        if (body is null || body.Length < 2 || body[0] is not 1)
            return null;

        var hostLength = body[1];
        // The length must match exactly, so truncated codes and codes with trailing bytes are both
        // refused.
        if (hostLength == 0 || body.Length != 2 + hostLength + PairingIdBytes + KeyBytes)
            return null;

        var endpoint = System.Text.Encoding.UTF8.GetString(body, 2, hostLength);
        // The identity is encoded the same way as in NewPairingCode, so identities from both paths
        // compare equal.
        var id = Base64Url(body.AsSpan(2 + hostLength, PairingIdBytes).ToArray());

        return new(endpoint, id, text);
    }

    // ----- Base64url, unpadded: the separators a pairing code can carry safely in a URL ----

    /// <summary>Encodes bytes as base64url without padding.</summary>
    public static string Base64Url(byte[] bytes) =>
        Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>Decodes base64url, padded or not, or null when the text is not valid.</summary>
    public static byte[]? FromBase64Url(string text)
    {
        var standard = text.Replace('-', '+').Replace('_', '/');
        // Unpadded base64url leaves a remainder of 2 or 3. For example, 43 characters leave 3 and
        // get one "=". A remainder of 1 cannot come from any byte count. Padded input already has
        // a length divisible by four and passes through unchanged.
        switch (standard.Length % 4)
        {
            case 1:
                return null;
            case 2:
                standard += "==";
                break;
            case 3:
                standard += "=";
                break;
        }
        try
        {
            return Convert.FromBase64String(standard);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}

/// <summary>
/// Reads a JSON text column unchanged and writes it through a redaction that removes
/// its secrets.
/// </summary>
public abstract class RedactingStringConverter(
    System.Func<string, string?> redact) : JsonConverter<string?>
{
    /// <summary>
    /// With this set, Write is also called for a null column. The redactors return null for null,
    /// so a null column is written as JSON null.
    /// </summary>
    public override bool HandleNull => true;

    public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType is JsonTokenType.Null ? null : reader.GetString();

    /// <summary>Writes the redacted column, or null when the redaction yields none.</summary>
    public override void Write(Utf8JsonWriter writer, string? value, JsonSerializerOptions options)
    {
        // A redaction that yields null is written as JSON null rather than an empty string.
        if (redact(value!) is not { } text)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStringValue(text);
    }
}

/// <summary>Serializes a text column containing stream security, with its secrets removed.</summary>
public sealed class RedactedSecurityJsonConverter() : RedactingStringConverter(StreamSecrets.RedactSecurity);

/// <summary>Serializes a text column containing SRT settings, with the passphrase removed.</summary>
public sealed class RedactedSrtJsonConverter() : RedactingStringConverter(StreamSecrets.RedactSrt);

/// <summary>Serializes a text column containing the DIRECT OUT list, with every secret removed.</summary>
public sealed class RedactedDirectOutsJsonConverter() : RedactingStringConverter(StreamSecrets.RedactDirectOuts);
