using System;
using System.Security.Cryptography;

namespace ValbeLia.Services.Licensing;

/// <summary>Read-only identity of a signing key.</summary>
public sealed record LicenseSigningKeyInfo(
    string KeyId,
    string PublicKeyBase64,
    string PublicKeyPem,
    LicenseSigningKeySource Source,
    long CreatedUnixMs,
    string? PreviousKeyId);

/// <summary>
/// A signing key plus the identity fields stamped into every license it signs. Holds an
/// <see cref="ECDsa"/>; <see cref="Dispose"/> releases the key handle.
/// </summary>
public sealed class LicenseSigningKey : IDisposable
{
    /// <summary>
    /// Takes ownership of the key, which Dispose releases. It also takes ownership of previous,
    /// which is disposed before the constructor returns.
    /// </summary>
    public LicenseSigningKey(ECDsa key, LicenseSigningKeySource source, long createdUnixMs, ECDsa? previous = null)
    {
        Key = key;
        Source = source;
        CreatedUnixMs = createdUnixMs;

        // The public key is exported once. KeyId and Info both derive from this one copy.
        Spki = key.ExportSubjectPublicKeyInfo();
        KeyId = LicenseSigner.KeyIdOf(Spki);

        if (previous != null)
        {
            PreviousKeyId = LicenseSigner.KeyIdOf(previous.ExportSubjectPublicKeyInfo());
            // The endorsement must be signed before previous is disposed below. It signs the new
            // public key under the fixed signer context.
            Endorsement = LicenseSigner.SignWithContext(previous, "quamenia-license-signer-v1", Spki);
            // The caller must not use previous after construction, because only its derived id and
            // signature are kept.
            previous.Dispose();
        }
    }

    /// <summary>The key that signs new licenses.</summary>
    public ECDsa Key { get; }

    /// <summary>DER SubjectPublicKeyInfo of <see cref="Key"/>.</summary>
    public byte[] Spki { get; }

    /// <summary>The key id derived from <see cref="Spki"/> by <see cref="LicenseSigner.KeyIdOf"/>.</summary>
    public string KeyId { get; }

    public LicenseSigningKeySource Source { get; }
    public long CreatedUnixMs { get; }

    /// <summary>
    /// <see cref="KeyId"/> of the key that preceded this one, or null if there was none to rotate
    /// from.
    /// </summary>
    public string? PreviousKeyId { get; }

    /// <summary>
    /// The previous key's signature over <see cref="Spki"/> with the signer context, binding
    /// <see cref="Spki"/> to <see cref="PreviousKeyId"/>. Null when there was no previous key.
    /// </summary>
    public byte[]? Endorsement { get; }

    /// <summary>This instance's identity, minus the private key.</summary>
    public LicenseSigningKeyInfo Info => new(
        KeyId,
        Convert.ToBase64String(Spki),
        PemEncoding.WriteString("PUBLIC KEY", Spki),
        Source,
        CreatedUnixMs,
        PreviousKeyId);

    /// <summary>
    /// Only the private key handle is released. Spki, KeyId, Endorsement and Info stay readable
    /// afterwards.
    /// </summary>
    public void Dispose() => Key.Dispose();
}
