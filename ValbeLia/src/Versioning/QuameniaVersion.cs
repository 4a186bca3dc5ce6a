/*
 * Parses loose version text such as "v1.2.3" into System.Version and offers comparison and release
 * checks on top. Parse, Compare and ParseRelease all go through TryParse, so they accept and
 * reject the same inputs.
 */
using System.Globalization;

namespace ValbeLia.Versioning;

public static class QuameniaVersion
{
    private const int MaxSegments = 4;

    public static bool TryParse(string? text, out Version version)
    {
        version = new Version(0, 0, 0, 0);
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        var span = text.AsSpan().Trim();
        if (span.Length > 0 && (span[0] == 'v' || span[0] == 'V'))
        {
            span = span[1..];
        }

        Span<int> segments = stackalloc int[MaxSegments];
        var i = 0;
        while (i < MaxSegments)
        {
            var start = 0;
            while (start < span.Length && char.IsAsciiDigit(span[start]))
            {
                start++;
            }

            if (start == 0 || !int.TryParse(span[..start], NumberStyles.None, CultureInfo.InvariantCulture, out segments[i]))
            {
                break;
            }

            i++;
            span = span[start..];
            // A dot continues parsing only when a digit follows, so "1.2." stops after two
            // segments.
            if (span.Length < 2 || span[0] != '.' || !char.IsAsciiDigit(span[1]))
            {
                break;
            }

            span = span[1..];
        }

        // Fails only when no leading digits were read, including when the first run overflows int.
        if (i == 0)
        {
            return false;
        }

        version = new Version(segments[0], segments[1], segments[2], segments[3]);
        return true;
    }

    public static Version? Parse(string? text)
    {
        return TryParse(text, out var version) ? version : null;
    }

    /// <summary>
    /// Null when either side fails to parse, so unparseable input is distinct from equal.
    /// </summary>
    public static int? Compare(string? a, string? b)
    {
        return TryParse(a, out var left) && TryParse(b, out var right) ? left.CompareTo(right) : null;
    }

    public static bool IsReleaseVersion(Version version)
    {
        return version.Major != 0 || version.Minor != 0 || version.Build > 0 || version.Revision > 0;
    }

    public static Version? ParseRelease(string? text)
    {
        return TryParse(text, out var version) && IsReleaseVersion(version) ? version : null;
    }
}
