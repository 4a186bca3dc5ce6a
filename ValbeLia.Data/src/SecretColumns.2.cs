using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace ValbeLia;

/// <summary>
/// Transparent at-rest protection for secret values. A converter wraps a property and
/// encrypts / decrypts at the EF Core boundary, so the rest of the codebase keeps reading
/// and writing plaintext through the model. Encrypted values carry a recognisable prefix
/// so legacy plaintext rows still read fine — they're encrypted the next time the row
/// is written.
///
/// The cipher itself (<see cref="ISecretCipher.Protect"/> / <see cref="ISecretCipher.Unprotect"/>)
/// is installed once at startup. Writing a secret without a cipher throws.
/// </summary>
public static class SecretColumns
{
    /// <summary>
    /// Marker prepended to every encrypted value. Chosen to be obviously not-a-password,
    /// unlikely to collide with legitimate plaintext, and stable across cipher versions.
    /// </summary>
    public const string Prefix = "enc1:";

    /// <summary>
    /// The active cipher, set before any DB access.
    /// </summary>
    public static ISecretCipher? Cipher { get; set; }

    /// <summary>Convert a plaintext secret to its stored representation.</summary>
    public static string? Protect(string? plaintext)
    {
        // Null and empty pass through unencrypted, so an empty secret is stored as an empty
        // string, never as a bare prefix.
        if (string.IsNullOrEmpty(plaintext)) return plaintext;
        // Checked only after the empty test, so clearing a secret works even with no cipher
        // installed.
        var cipher = Cipher
            ?? throw new InvalidOperationException("Secret encryption isn't configured.");
        return Prefix + cipher.Protect(plaintext);
    }

    /// <summary>
    /// Convert a stored secret back to plaintext. Non-prefixed values are treated as
    /// legacy plaintext and returned unchanged.
    /// </summary>
    public static string? Unprotect(string? stored)
    {
        if (string.IsNullOrEmpty(stored)) return stored;
        // Ordinal match keeps the prefix test independent of culture; a plaintext that happens to
        // start with the prefix would be read as ciphertext.
        if (!stored.StartsWith(Prefix, StringComparison.Ordinal)) return stored;
        // With no cipher installed, a prefixed value reads back as null rather than throwing.
        return Cipher?.Unprotect(stored[Prefix.Length..]);
    }

    /// <summary>
    /// Cached converter instance, ready to wire up via
    /// <c>entity.Property(e =&gt; e.X).HasConversion(SecretColumns.Converter)</c>.
    /// </summary>
    public static readonly ValueConverter<string?, string?> Converter = new(
        v => Protect(v),
        v => Unprotect(v));
}
