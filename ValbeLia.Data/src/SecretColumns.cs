using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace ValbeLia
{
    public static class SecretColumns
    {
        /// <summary>
        /// Marks a stored value as ciphertext so Unprotect can tell it apart from a value stored in
        /// plain text.
        /// </summary>
        public const string Prefix = "enc1:";

        /// <summary>
        /// The cipher for reading and writing. Null until a key folder is loaded;
        /// writing a secret before then is refused rather than storing it in the clear.
        /// </summary>
        public static ISecretCipher? Cipher { get; set; }

        /// <summary>Where to tell the person to put the right keys, for the message shown when one is missing.</summary>
        public static string? KeyLocation { get; set; }

        /// <summary>
        /// Secrets that were stored but can't be read with the loaded keys.
        /// </summary>
        private static long _undecryptable;

        public static long UndecryptableCount => Interlocked.Read(ref _undecryptable);

        public static string UndecryptableMessage =>
            "A stored secret can't be decrypted with the keys in " + (KeyLocation ?? "the data folder's keys/secrets") +
            ". Restore that folder from the same backup as the database. Admin won't make replacements until then.";

        public static string Protect(string? plaintext)
        {
            // Null and empty values are stored unencrypted and unprefixed.
            if (string.IsNullOrEmpty(plaintext)) return plaintext!;

            var cipher = Cipher ?? throw new InvalidOperationException("Secret encryption isn't configured.");

            return Prefix + cipher.Protect(plaintext);
        }

        public static string? Unprotect(string? stored)
        {
            if (string.IsNullOrEmpty(stored)) return stored;
            // Values without the prefix are returned unchanged.
            if (!stored.StartsWith(Prefix, StringComparison.Ordinal)) return stored;

            var value = Cipher?.Unprotect(stored[Prefix.Length..]);

            // A missing cipher or a failed decrypt both count here and read back as null.
            // Interlocked keeps the count right when many threads read at once.
            if (value == null) Interlocked.Increment(ref _undecryptable);

            return value;
        }

        public static readonly ValueConverter<string?, string?> Converter = new(
            v => Protect(v),
            v => Unprotect(v));
    }
}
