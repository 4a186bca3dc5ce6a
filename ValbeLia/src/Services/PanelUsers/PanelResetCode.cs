using System;
using System.Security.Cryptography;
using System.Text;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// The short code a panel account uses to take its sign-in back.
///
/// A six-character code is typed rather than pasted, so it leaves out the shapes that are easiest
/// to confuse: 0/O and 1/I. The code is kept uppercase and whatever case is typed is accepted.
/// </summary>
public static class PanelResetCode
{
    public const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    public const int Length = 6;

    public static string New()
    {
        // The alphabet has 32 symbols and 256 is a multiple of 32, so b % 32 picks each symbol
        // equally often. Six symbols give 32^6, about 1.07 billion codes.
        var bytes = RandomNumberGenerator.GetBytes(Length);
        var code = new StringBuilder(Length);
        foreach (var b in bytes)
            code.Append(Alphabet[b % Alphabet.Length]);
        return code.ToString();
    }

    /// Drops anything that is not a letter or digit from what was typed, and folds case.
    public static string Normalize(string? input)
    {
        var sb = new StringBuilder();
        var text = input ?? "";
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            // Separators are dropped, so "abc-def" normalizes to "ABCDEF". Look-alikes are not
            // mapped: a typed 0 stays 0 and cannot match.
            if (c < 128 && char.IsAsciiLetterOrDigit(c))
                sb.Append(char.ToUpperInvariant(c));
        }
        return sb.ToString();
    }

    /// Constant time over two normalized codes. Comparing letter by letter would let the time taken
    /// say how sure an on-path guesser is, and this code is the whole of its protection.
    public static bool Matches(string? typed, string? code)
    {
        // With no stored code nothing matches, not even empty input.
        if (string.IsNullOrEmpty(code))
            return false;
        var a = Encoding.ASCII.GetBytes(Normalize(typed));
        var b = Encoding.ASCII.GetBytes(Normalize(code));
        return a.Length == b.Length && CryptographicOperations.FixedTimeEquals(a, b);
    }
}
