/*
 * Two-way conversion between plaintext secrets and protected strings, via Protect and Unprotect.
 */
namespace ValbeLia;

public interface ISecretCipher
{
    string Protect(string plaintext);
    string Unprotect(string ciphertext);
}
