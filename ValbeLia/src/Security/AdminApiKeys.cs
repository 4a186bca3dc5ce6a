/*
 * Creates and reads admin API tokens of the form "aak_<prefix>.<secret>". Generate draws a random
 * prefix and secret, and Format joins them. TryParse splits a presented token back into the same
 * two parts. SecretMatches compares a stored secret with a presented one in fixed time.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication;
using ValbeLia.Models;

namespace ValbeLia.Security;

/// <summary>
/// Admin API keys: an <c>aak_</c>-prefixed token carrying a lookup prefix and a secret,
/// separated by a dot.
/// </summary>
public static class AdminApiKeys
{
    public const string Scheme = "AdminApiKey";
    public const string SelectorScheme = "AdminAuth";
    public const string Header = "X-Api-Key";
    public const string TokenPrefix = "aak_";

    public static (string Prefix, string Secret, string Token) Generate()
    {
        // Six random bytes give 12 lowercase hex characters, so the prefix never contains a dot.
        string prefix = Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant();
        // Thirty-two bytes encode to 44 Base64 characters ending in one '=' pad, leaving a
        // 43-character URL-safe secret.
        string secret = Base64Url(RandomNumberGenerator.GetBytes(32));
        return (prefix, secret, Format(prefix, secret));
    }

    public static string Format(string prefix, string secret)
        => TokenPrefix + prefix + "." + secret;

    public static bool TryParse(string? token, out string prefix, out string secret)
    {
        prefix = secret = string.Empty;
        if (string.IsNullOrWhiteSpace(token)) return false;
        token = token.Trim();
        if (!token.StartsWith(TokenPrefix, StringComparison.Ordinal)) return false;
        // The split is at the first dot after "aak_", so any later dots stay in the secret.
        int dot = token.IndexOf('.', TokenPrefix.Length);
        // A missing dot (-1), an empty prefix ("aak_.x" gives dot 4) or an empty secret
        // ("aak_ab.") all fail here.
        if (dot <= TokenPrefix.Length || dot == token.Length - 1) return false;
        prefix = token[TokenPrefix.Length..dot];
        secret = token[(dot + 1)..];
        return true;
    }

    /// <summary>
    /// The comparison time does not depend on where the bytes differ, and inputs of different
    /// lengths never match.
    /// </summary>
    public static bool SecretMatches(string stored, string presented)
        => CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(stored), Encoding.UTF8.GetBytes(presented));

    private static string Base64Url(byte[] bytes)
        => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
