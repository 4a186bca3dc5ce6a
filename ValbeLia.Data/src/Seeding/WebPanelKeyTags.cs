using System.Text.Json;

namespace ValbeLia.Seeding;

/// <summary>
/// Tags ride along as one JSON array string on a key. Keys own tags and
/// nothing queries tags as an entity in their own right, so the array
/// lives in one column.
/// </summary>
public static class WebPanelKeyTags
{
    public static List<string> Parse(string? stored)
    {
        // Parse never throws on stored text. Blank text, a JSON null, malformed JSON or a
        // non-array all read back as no tags.
        if (string.IsNullOrWhiteSpace(stored))
            return new List<string>();
        try
        {
            return JsonSerializer.Deserialize<List<string>>(stored) ?? new List<string>();
        }
        catch (JsonException)
        {
            return new List<string>();
        }
    }

    /// <summary>
    /// Null rather than an empty array when there is nothing to store, so
    /// an untagged key reads back the same way whether it was seeded or
    /// saved.
    /// </summary>
    public static string? Format(IEnumerable<string> tags)
    {
        // Tags are trimmed, blanks are dropped and case-insensitive duplicates are removed,
        // keeping the first spelling. Example: [" Red", "red", ""] is stored as ["Red"].
        var clean = tags.Select(t => t.Trim()).Where(t => t.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        return clean.Count == 0 ? null : JsonSerializer.Serialize(clean);
    }
}
