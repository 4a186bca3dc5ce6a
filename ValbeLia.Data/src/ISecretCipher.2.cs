namespace ValbeLia;

/// <summary>Protects one database password.</summary>
public interface ISecretCipher
{
    /// <summary>Protects <paramref name="plaintext" />.</summary>
    string Protect(string plaintext);

    /// <summary>Restores a protected value.</summary>
    string Unprotect(string ciphertext);
}
