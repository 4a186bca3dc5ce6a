using System.Text.Json;
using System.Text.Json.Nodes;

namespace ValbeLia.Services.Nmos;

/// <summary>
/// Tolerant accessors over untyped NMOS JSON. Real NDIHub/CloudNode responses drift across
/// IS-04/05/08 revisions (booleans that may arrive as strings, sender ids as objects, a missing
/// `supportedParameters`, extra fields), so values are pulled defensively instead of deserialized
/// into rigid DTOs that would reject an unexpected shape or a single missing field.
/// </summary>
public static class NmosJson
{
    /// <summary>String value, or null when the node is absent or not a string.</summary>
    public static string? Str(JsonNode? node)
    {
        return node is JsonValue v && v.TryGetValue<string?>(out var s) ? s : null;
    }

    /// <summary>Bool value, or null when the node is absent or not a bool (no string coercion).</summary>
    public static bool? Bool(JsonNode? node)
    {
        return node is JsonValue v && v.TryGetValue<bool>(out var b) ? b : null;
    }

    /// <summary>Int value, or null when absent. Accepts a numeric node only.</summary>
    public static int? Int(JsonNode? node)
    {
        if (node is not JsonValue v) return null;
        // Trying int first keeps the common case exact; a value such as 1.5 fails int and long and
        // reaches the double branch.
        if (v.TryGetValue<int>(out var i)) return i;
        // A long or double outside the int range does not fail here; the cast keeps only the low
        // 32 bits for a long, and a double is truncated toward zero, so 3.9 gives 3.
        if (v.TryGetValue<long>(out var l)) return (int)l;
        if (v.TryGetValue<double>(out var d)) return (int)d;
        return null;
    }

    /// <summary>Object items of a JSON array; empty when absent or not an array.</summary>
    public static System.Collections.Generic.IEnumerable<JsonObject> Items(JsonNode? node)
    {
        return (node as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
    }

    /// <summary>String items of a JSON array, skipping non-string entries; empty when absent or not an array.</summary>
    public static System.Collections.Generic.IEnumerable<string> Strings(JsonNode? node)
    {
        // A null or non-string element maps to null and is dropped, so ["a", 1, null] yields only
        // "a".
        return (node as JsonArray)?.Select(Str).Where(s => s is not null).Select(s => s!) ?? Enumerable.Empty<string>();
    }

    /// <summary>Key/value properties of a JSON object; empty when absent or not an object.</summary>
    public static System.Collections.Generic.IEnumerable<KeyValuePair<string, JsonNode?>> Props(JsonNode? node)
    {
        // A JsonObject already enumerates as its key/value pairs, so it is returned directly
        // rather than copied.
        return node as JsonObject ?? Enumerable.Empty<KeyValuePair<string, JsonNode?>>();
    }

    /// <summary>Indented JSON for diagnostics, or <paramref name="json"/> unchanged when it isn't valid JSON.</summary>
    public static string Pretty(string json)
    {
        try
        {
            // A literal JSON null parses to a null node, in which case the input is returned
            // unchanged.
            return JsonNode.Parse(json)?.ToJsonString(Indented) ?? json;
        }
        catch (JsonException)
        {
            return json;
        }
    }

    /// <summary>A human-readable rendering of any JSON node, or null when the node is absent.</summary>
    public static string? Display(JsonNode? node)
    {
        string? s;
        // A string value comes back without quotes; objects, arrays, numbers and bools are
        // serialized as compact JSON.
        return node is JsonValue v && v.TryGetValue<string?>(out s) ? s : node?.ToJsonString();
    }

    private static readonly JsonSerializerOptions Indented = new() { WriteIndented = true };
}
