using System.Security.Cryptography;
using System.Text.Json;

namespace ValbeLia.Services.Updates;

/// <summary>
/// Checks a release manifest against its detached signature before anything reads it, then parses
/// it. Written from its caller (ReleaseCatalog): Parse throws InvalidOperationException for a bad
/// signature or a manifest of another product.
/// The signature is base64 ECDSA P-256 over SHA-256 of the exact manifest bytes. The publisher's
/// public key is not in this code: it is read from <see cref="TrustedKeyPath"/> (PEM); with no key
/// there, no manifest verifies.
/// </summary>
public static class ReleaseManifestVerifier
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public static string TrustedKeyPath => Path.Join(ReleaseCatalog.Root, "manifest-signing-key.pem");

    public static SignedManifest Parse(byte[] bytes, string signature, string product)
    {
        if (!File.Exists(TrustedKeyPath))
            throw new InvalidOperationException($"No trusted release signing key ({TrustedKeyPath}); the manifest can't be verified.");

        byte[] signatureBytes;
        try
        {
            signatureBytes = Convert.FromBase64String(signature.Trim());
        }
        catch (FormatException)
        {
            throw new InvalidOperationException("The manifest signature is not base64.");
        }

        using (var key = ECDsa.Create())
        {
            try
            {
                key.ImportFromPem(File.ReadAllText(TrustedKeyPath));
            }
            catch (Exception ex) when (ex is ArgumentException or CryptographicException)
            {
                throw new InvalidOperationException("The trusted release signing key can't be read: " + ex.Message);
            }
            if (!key.VerifyData(bytes, signatureBytes, HashAlgorithmName.SHA256)
                && !key.VerifyData(bytes, signatureBytes, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence))
                throw new InvalidOperationException("The manifest signature does not verify.");
        }

        ReleaseManifest? document;
        try
        {
            document = JsonSerializer.Deserialize<ReleaseManifest>(bytes, Json);
        }
        catch (JsonException ex)
        {
            throw new InvalidOperationException("The manifest is not valid JSON: " + ex.Message);
        }
        if (document is null)
            throw new InvalidOperationException("The manifest is empty.");
        if (!string.Equals(document.Product, product, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException($"The manifest is for \"{document.Product}\", not \"{product}\".");

        return new SignedManifest { Bytes = bytes, Signature = signature.Trim(), Document = document };
    }
}
