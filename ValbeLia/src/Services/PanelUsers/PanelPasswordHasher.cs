using System;
using System.Security.Cryptography;
using System.Text;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// Turns a panel user's password into the mark this panel keeps and tells whether a
/// given password answers to a stored one.
///
/// The mark is <c>pbkdf2_sha256$&lt;iterations&gt;$&lt;salt hex&gt;$&lt;hash hex&gt;</c>.
/// Verification reads the iteration count out of the mark, so raising the default
/// later does not lock anyone out of a password hashed before.
/// </summary>
public static class PanelPasswordHasher
{
    public const string Prefix = "pbkdf2_sha256";

    /// The default work factor for new marks. A password is a memory artifact rather
    /// than a stream of random bytes, so it buys what the size of the preimage space
    /// cannot; the cost is paid once per sign-in.
    public const int Iterations = 100000;
    public const int SaltBytes = 16;
    public const int HashBytes = 32;

    public const int MinLength = 5;
    public const int MaxLength = 64;
    private const int MaxIterations = 100_000_000;

    /// The panel's own mark for a password. Fresh salt on every call.
    public static string Hash(string password)
    {
        // An empty password gets an empty mark, which Accepts treats as the empty-password case
        // gated by AllowEmptyPassword.
        if (string.IsNullOrEmpty(password))
            return "";
        var salt = RandomNumberGenerator.GetBytes(SaltBytes);
        var hash = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, HashBytes);
        // For example, "pbkdf2_sha256$100000$" followed by 32 hex characters of salt and 64 of
        // hash, two hex digits per byte.
        return $"{Prefix}${Iterations}${Convert.ToHexString(salt).ToLowerInvariant()}"
            + $"${Convert.ToHexString(hash).ToLowerInvariant()}";
    }

    /// Whether the password answers to a stored mark. An empty mark or one that does
    /// not parse answers no.
    public static bool Verify(string password, string stored)
    {
        if (string.IsNullOrEmpty(stored))
            return false;
        var parts = stored.Split('$');
        if (parts.Length != 4 || parts[0] != Prefix)
            return false;
        // NumberStyles.None rejects signs, spaces and group separators. The upper bound keeps a
        // stored mark from demanding more than 100 million rounds per check.
        if (!int.TryParse(parts[1], System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var iterations)
            || iterations <= 0 || iterations > MaxIterations)
            return false;
        byte[] salt, expected;
        try
        {
            salt = Convert.FromHexString(parts[2]);
            expected = Convert.FromHexString(parts[3]);
        }
        catch (FormatException)
        {
            return false;
        }
        if (salt.Length == 0 || expected.Length == 0)
            return false;
        // The output length follows the stored hash, so a mark whose hash has another length still
        // verifies.
        var actual = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(password ?? ""), salt, iterations, HashAlgorithmName.SHA256, expected.Length);
        return CryptographicOperations.FixedTimeEquals(actual, expected);
    }

    /// The shape the panel accepts: 5 to 64 bytes, however the password was typed.
    public static string? PasswordProblem(string? password, bool allowEmpty)
    {
        if (string.IsNullOrEmpty(password))
            return allowEmpty ? null : "A password is required";
        // Length is counted in UTF-8 bytes, so "éabc" is four characters but five bytes and
        // passes.
        var bytes = Encoding.UTF8.GetByteCount(password);
        return bytes is >= MinLength and <= MaxLength
            ? null
            : $"Password must be between {MinLength} and {MaxLength} characters";
    }

    /// Whether this panel account signs in by password — i.e. is past setup and has a
    /// mark, or an empty mark where the account allows an empty password.
    public static bool HasPassword(PanelUserModel user) =>
        !user.NeedsSetup
            && (!string.IsNullOrEmpty(user.PasswordHash)
                || user.PasswordHash == "" && user.AllowEmptyPassword);

    /// Whether a password is what opens this panel account: the user is past setup, its
    /// mark is the panel's own rather than the Admin's, and the password is either its
    /// mark's or — where the user asked for it — absent via an empty mark.
    public static bool Accepts(PanelUserModel user, string? password)
    {
        // A null mark, or an account from another auth source, is never opened, whatever password
        // is given.
        if (user.NeedsSetup || user.AuthSource != WebPanelUserAuthSource.Local || user.PasswordHash is null)
            return false;
        return user.PasswordHash.Length == 0
            ? user.AllowEmptyPassword
            : Verify(password ?? "", user.PasswordHash);
    }
}
