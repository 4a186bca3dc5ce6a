using ValbeLia.Models;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ValbeLia.Services.Autoscale;

/// <summary>
/// The annotations and load balancer class that a cluster asks for on the Service it gives each
/// new core. This class reads and checks them as the operator typed them, and fills them in for
/// each core.
/// </summary>
public static partial class CoreServiceTemplate
{
    // Kubernetes's own limits on an annotation, so a value that would fail on the cluster is
    // refused here instead — with the reason worth reading — rather than surfacing later as a
    // Service that never got created.

    /// <summary>A qualified name's name part: letters, digits, '-', '_' or '.', and it has to
    /// start and end with a letter or digit.</summary>
    [GeneratedRegex("^([A-Za-z0-9]([-A-Za-z0-9_.]*[A-Za-z0-9])?)$")]
    private static partial Regex QualifiedNamePart();

    /// <summary>A DNS subdomain made of lowercase letters, digits, '-' and '.'.</summary>
    [GeneratedRegex("^[a-z0-9]([-a-z0-9]*[a-z0-9])?(\\.[a-z0-9]([-a-z0-9]*[a-z0-9])?)*$")]
    private static partial Regex Dns1123Subdomain();

    /// <summary>The longest the annotations may be together, as JSON.</summary>
    public const int MaxAnnotationsLength = 4000;

    /// <summary>The longest a load balancer class may be.</summary>
    public const int MaxLoadBalancerClassLength = 253;

    /// <summary>The longest an annotation name's name part may be.</summary>
    public const int MaxNameLength = 63;

    /// <summary>The longest a DNS prefix is; the name part's is <see cref="MaxNameLength"/>.</summary>
    public const int MaxPrefixLength = 253;

    /// <summary>
    /// The annotations as typed — a JSON object of name to text value — or null if the text
    /// isn't one.
    /// </summary>
    public static Dictionary<string, string>? ParseAnnotations(string? json)
    {
        // Blank text and text that isn't valid JSON both give null. Callers cannot tell "none"
        // from "unreadable".
        if (string.IsNullOrWhiteSpace(json))
            return null;
        try
        {
            using var doc = JsonDocument.Parse(json);
            // The reason is thrown away. A non-object or a non-text value just gives null.
            return ToAnnotations(doc.RootElement, out _);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>The annotations a JSON element holds, ready to hand to the cluster — or why they
    /// couldn't be read. Values are text all the way through, so a number is a mistake rather
    /// than something to guess at.</summary>
    public static Dictionary<string, string>? ToAnnotations(JsonElement element, out string? error)
    {
        error = null;
        if (element.ValueKind != JsonValueKind.Object)
        {
            error = "The service annotations must be a JSON object of names to text values.";
            return null;
        }

        // Names compare case-sensitively. If the JSON repeats a name, the last value wins.
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var p in element.EnumerateObject())
        {
            if (p.Value.ValueKind != JsonValueKind.String)
            {
                error = "The service annotation \"" + p.Name + "\" must have a text value.";
                return null;
            }
            // GetString can't return null for a string value. The fallback only satisfies the
            // nullable type.
            result[p.Name] = p.Value.GetString() ?? "";
        }
        return result;
    }

    /// <summary>The annotations in the form they're stored in, or null if there are none.
    /// Blank-keyed entries are dropped rather than treated as errors: a row that's never been
    /// filled in isn't a mistake worth refusing a save over.</summary>
    public static string? SerializeAnnotations(IReadOnlyDictionary<string, string>? annotations)
    {
        var cleaned = Clean(annotations);
        // An empty set is stored as null, not as "{}".
        return cleaned.Count == 0 ? null : JsonSerializer.Serialize(cleaned);
    }

    /// <summary>The annotations with the blank-keyed rows left out and the rest trimmed, sorted
    /// by name.</summary>
    public static SortedDictionary<string, string> Clean(IReadOnlyDictionary<string, string>? annotations)
    {
        // Sorting by name keeps the stored text the same for the same set, whatever order the rows
        // came in.
        var result = new SortedDictionary<string, string>(StringComparer.Ordinal);
        foreach (var (key, value) in annotations ?? new Dictionary<string, string>())
        {
            if (string.IsNullOrWhiteSpace(key))
                continue;
            // Keys are trimmed before they are stored. " a" and "a" become one entry, and the
            // later one in enumeration wins.
            result[key.Trim()] = (value ?? "").Trim();
        }
        return result;
    }

    /// <summary>What's wrong with the annotation names and values as typed, or null if nothing.
    /// A name the cluster refuses is an answer now — at the form, with the reason — rather than
    /// a refusal on the operator's first scale-up.</summary>
    public static string? ValidateAnnotations(IReadOnlyDictionary<string, string>? annotations)
    {
        var cleaned = Clean(annotations);
        foreach (var key in cleaned.Keys)
        {
            if (!IsQualifiedName(key))
                return "\"" + key + "\" isn't a Kubernetes annotation name: an optional DNS prefix and '/', "
                     + "then a name of at most " + MaxNameLength
                     + " letters, digits, '-', '_' or '.'.";
        }
        if (cleaned.Count > 0)
        {
            // Length is measured on the same serialized form that is stored. Characters the
            // default encoder escapes, such as non-ASCII, count at their escaped length.
            var serialized = JsonSerializer.Serialize(cleaned);
            if (serialized.Length > MaxAnnotationsLength)
                return "The service annotations must be at most " + MaxAnnotationsLength + " characters together.";
        }
        return null;
    }

    public static string? ValidateLoadBalancerClass(string? loadBalancerClass)
    {
        if (string.IsNullOrWhiteSpace(loadBalancerClass))
            return null;

        // The class is trimmed before checking, and 253 caps the whole value including its prefix.
        var value = loadBalancerClass.Trim();
        if (value.Length > MaxLoadBalancerClassLength || !IsQualifiedName(value))
            return "The load balancer class must be a Kubernetes name with an optional DNS prefix, such as example.com/internal-vip.";
        return null;
    }

    /// <summary>Whether a name is a Kubernetes qualified name: an optional DNS prefix, a <c>/</c>,
    /// and then a name — 63 characters of letters, digits and <c>-_.</c> that start and end
    /// with a letter or digit.</summary>
    public static bool IsQualifiedName(string key)
    {
        // Only the first '/' splits prefix from name. A second '/' lands in the name and fails its
        // pattern.
        var slash = key.IndexOf('/');
        var name = slash < 0 ? key : key[(slash + 1)..];
        if (slash >= 0)
        {
            var prefix = key[..slash];
            // "/x" is refused because the prefix is empty. A prefix must be lowercase DNS labels
            // of at most 253 characters.
            if (prefix.Length == 0 || prefix.Length > MaxPrefixLength || !Dns1123Subdomain().IsMatch(prefix))
                return false;
        }
        // The name must be 1 to 63 characters.
        return name.Length is > 0 and <= MaxNameLength && QualifiedNamePart().IsMatch(name);
    }

    /// <summary>
    /// Fills in every <c>{n}</c>, <c>{pod}</c>, <c>{port}</c> and <c>{host}</c> in a value with the
    /// core's ordinal, its pod's name, its web port and its own public host. This lets a cluster
    /// give each core its own load balancer settings. <c>{host}</c> is empty when the cluster
    /// gives its cores no host of their own.
    /// </summary>
    public static string Substitute(string value, int ordinal, string podName, int port, string host) =>
        value.Replace("{n}", ordinal.ToString(System.Globalization.CultureInfo.InvariantCulture))
             .Replace("{pod}", podName)
             .Replace("{port}", port.ToString(System.Globalization.CultureInfo.InvariantCulture))
             .Replace("{host}", host ?? "");

    /// <summary>The annotations and load balancer class the policy's cluster asks for, with the
    /// placeholders filled in for this core. Returns <see cref="CoreServiceOptions.None"/> when
    /// the cluster asks for neither.</summary>
    public static CoreServiceOptions For(AutoscalePolicyModel policy, int ordinal, string podName)
    {
        // Unreadable stored annotations are treated the same as none.
        var parsed = ParseAnnotations(policy.ServiceAnnotations);
        if (parsed == null || parsed.Count == 0)
        {
            // With no annotations, only the load balancer class decides whether there is anything
            // to apply.
            var lbClass = string.IsNullOrWhiteSpace(policy.LoadBalancerClass)
                ? null
                : policy.LoadBalancerClass.Trim();
            if (lbClass == null)
                return CoreServiceOptions.None;
        }

        var port = policy.WebPortBase + ordinal;
        var host = CoreProvisioner.PublicHostFor(policy, ordinal);
        var annotations = (parsed ?? new Dictionary<string, string>())
            .Where(kv => !string.IsNullOrWhiteSpace(kv.Key))
            .ToDictionary(
                kv => kv.Key.Trim(),
                kv => Substitute(kv.Value, ordinal, podName, port, host!),
                StringComparer.Ordinal);

        var loadBalancerClass = string.IsNullOrWhiteSpace(policy.LoadBalancerClass)
            ? null
            : policy.LoadBalancerClass.Trim();
        return new CoreServiceOptions(annotations, loadBalancerClass);
    }
}

public sealed record CoreServiceOptions(
    IReadOnlyDictionary<string, string> Annotations,
    string? LoadBalancerClass)
{
    /// <summary>
    /// One shared empty instance stands for "ask for nothing".
    /// </summary>
    public static CoreServiceOptions None { get; } = new(new Dictionary<string, string>(), null);
}
