using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The quantities a license grants -- what the row stores in QUANTITIES.
///
/// A license that carries no QUANTITIES is read through its legacy INT columns and the
/// capability flags it was decorated with.
/// </summary>
public static class LicenseItems
{
    public const string InterfaceChannels = "interface_channels";
    public const string RecordingChannels = "recording_channels";
    public const string SipClients = "sip_clients";
    public const string BrowserClients = "browser_clients";
    public const string AudioPfChannels = "audio_pf_channels";
    public const string VideoPfStreams = "video_pf_streams";
    public const string DataPfStreams = "data_pf_streams";
    public const string IntrameshCores = "intramesh_cores";
    public const string EncryptionCores = "encryption_cores";
    public const string RedundancyClusters = "redundancy_clusters";

    public const string Transcription = "transcription";
    public const string EventScheduling = "event_scheduling";

    /// <summary>Every key this box counts, in the order they are serialized.</summary>
    public static readonly IReadOnlyList<string> All = [
        InterfaceChannels, RecordingChannels, SipClients, BrowserClients, AudioPfChannels,
        VideoPfStreams, DataPfStreams, IntrameshCores, EncryptionCores, RedundancyClusters,
        Transcription, EventScheduling,
    ];

    /// <summary>
    /// Older single-channel keys (inbound_channels / outbound_channels / duplex_pairs).
    /// Read as interface channels; never written.
    /// </summary>
    public static readonly IReadOnlyList<string> LegacyChannelKeys = ["inbound_channels", "outbound_channels", "duplex_pairs"];

    /// <summary>Every key a license may carry, current or legacy.</summary>
    public static readonly IReadOnlyList<string> Recognized = [.. All, .. LegacyChannelKeys];

    /// <summary>The keys counted once for the whole installation, never per core.</summary>
    public static readonly IReadOnlyList<string> SystemWide = [RedundancyClusters, Transcription, EventScheduling];

    /// <summary>The keys counted per core.</summary>
    public static readonly IReadOnlyList<string> PerCore = [..All.Where(k => !SystemWide.Contains(k))];

    /// <summary>The demo item counts.</summary>
    public static readonly IReadOnlyDictionary<string, int> Demo = new Dictionary<string, int>(StringComparer.Ordinal)
    {
        [InterfaceChannels] = 4,
        [RecordingChannels] = 2,
        [SipClients] = 1,
        [BrowserClients] = 3,
        [AudioPfChannels] = 8,
        [VideoPfStreams] = 1,
        [DataPfStreams] = 1,
        [IntrameshCores] = 0,
        [EncryptionCores] = 1,
        [RedundancyClusters] = 0,
        [Transcription] = 0,
        [EventScheduling] = 0,
    };

    /// <summary>A one-item switch, held to 0 or 1.</summary>
    public static bool IsSwitch(string key) => key == Transcription || key == EventScheduling;

    /// <summary>
    /// A switch counted per core, not once for the installation; held to 0 or 1 for an
    /// allocation. transcription and event_scheduling stay system-wide.
    /// </summary>
    public static bool IsPerCoreSwitch(string key) => key == IntrameshCores || key == EncryptionCores;

    /// <summary>True for any current key this box counts.</summary>
    public static bool IsKnown(string key) => key != null && All.Contains(key, StringComparer.Ordinal);

    /// <summary>True for any key this box counts, current or legacy.</summary>
    public static bool IsRecognized(string key) => key != null && Recognized.Contains(key, StringComparer.Ordinal);

    /// <summary>The key trimmed and lower-cased.</summary>
    public static string Normalize(string key) => key.Trim().ToLowerInvariant();

    /// <summary>The normalized key, with a legacy channel key read as interface channels.</summary>
    public static string Canonical(string key)
    {
        var name = Normalize(key);
        return LegacyChannelKeys.Contains(name, StringComparer.Ordinal) ? InterfaceChannels : name;
    }

    /// <summary>The quantity for a key, 0 when it is missing.</summary>
    public static int Get(IReadOnlyDictionary<string, int>? quantities, string key) =>
        quantities != null && quantities.TryGetValue(key, out var value) ? value : 0;

    /// <summary>
    /// The quantities from the legacy columns and capability codes. A capability list that
    /// was never stored grants every flag.
    /// </summary>
    public static IReadOnlyDictionary<string, int> FromLegacy(
        int connections, int browsers, IReadOnlyList<string>? capabilities)
    {
        // A null list means the capabilities were never stored, so every flag counts as granted,
        // not none.
        bool Has(string code) => capabilities == null || capabilities.Contains(code, StringComparer.Ordinal);

        return Clean(new Dictionary<string, int>
        {
            [InterfaceChannels] = connections,
            [BrowserClients] = browsers,
            [IntrameshCores] = Has("intermesh") ? 1 : 0,
            [EncryptionCores] = Has("encryption") ? 1 : 0,
            [Transcription] = Has(Transcription) ? 1 : 0,
            [EventScheduling] = Has(EventScheduling) ? 1 : 0,
        });
    }

    /// <summary>
    /// Keys trimmed and lower-cased, legacy channel keys renamed, unknown keys dropped,
    /// negative values read as 0, values for the same key added up, switch keys held to 0
    /// or 1.
    /// </summary>
    public static IReadOnlyDictionary<string, int> Clean(IEnumerable<KeyValuePair<string, int>>? quantities)
    {
        var clean = new Dictionary<string, int>(StringComparer.Ordinal);
        if (quantities == null)
        {
            return clean;
        }

        foreach (var (key, value) in quantities)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                continue;
            }

            var name = Canonical(key);
            if (!IsKnown(name))
            {
                continue;
            }

            // Negatives are floored to 0 before adding, and legacy keys fold into
            // interface_channels first, so inbound_channels=2 plus duplex_pairs=3 gives
            // interface_channels=5.
            var v = Math.Max(0, value) + Get(clean, name);
            // Switches are capped after summing: transcription=1 twice gives 1, not 2.
            clean[name] = IsSwitch(name) ? Math.Min(1, v) : v;
        }

        return clean;
    }

    /// <summary>
    /// Clean for what the core is going to use: a per-core switch (intramesh_cores /
    /// encryption_cores) is held to 0 or 1 as well.
    /// </summary>
    public static IReadOnlyDictionary<string, int> CleanAllocation(
        IEnumerable<KeyValuePair<string, int>>? quantities)
    {
        // Per-core switches are left uncapped by Clean, so a license total may hold more than one;
        // only a single allocation is capped here.
        var clean = new Dictionary<string, int>(Clean(quantities), StringComparer.Ordinal);
        // The keys are copied to a list first because the dictionary is changed inside the loop.
        foreach (var key in clean.Keys.Where(IsPerCoreSwitch).ToList())
        {
            clean[key] = Math.Min(1, clean[key]);
        }
        return clean;
    }

    /// <summary>QUANTITIES column text: every known key, "key=value", comma-separated; 0 where the license does not grant it.</summary>
    public static string? Serialize(IReadOnlyDictionary<string, int>? quantities)
    {
        if (quantities == null)
        {
            return null;
        }

        var clean = Clean(quantities);
        // Every known key is written, in All's order, with invariant digits, so a license with
        // only sip_clients=2 still lists all twelve keys, the rest as 0.
        return string.Join(",", All.Select(k => $"{k}={Get(clean, k).ToString(System.Globalization.CultureInfo.InvariantCulture)}"));
    }

    /// <summary>Null when the license never stated quantities.</summary>
    public static IReadOnlyDictionary<string, int>? Parse(string? stored)
    {
        if (stored == null)
        {
            return null;
        }

        var parsed = new List<KeyValuePair<string, int>>();
        // An entry without "=" or with an empty key is skipped, as is a value that is not an
        // integer; one bad entry does not discard the rest.
        foreach (var pair in stored.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var eq = pair.IndexOf('=');
            // eq of 0 means an empty key, so only a key of at least one character is kept.
            if (eq <= 0)
            {
                continue;
            }

            if (int.TryParse(pair[(eq + 1)..].Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var value))
            {
                parsed.Add(new KeyValuePair<string, int>(pair[..eq], value));
            }
        }

        // An empty or all-invalid string gives an empty dictionary, not null, so it means nothing
        // is granted rather than falling back to the legacy columns.
        return Clean(parsed);
    }

    /// <summary>
    /// The stored quantities, else what the legacy columns and capability codes grant.
    /// </summary>
    public static IReadOnlyDictionary<string, int> Of(MasterLicenseModel master) =>
        Parse(master.QUANTITIES) ?? FromLegacy(master.NUMBER_OF_CONNECTIONS_MAX, master.ALLOWED_BROWSER_CONNECTIONS_MAX, LicenseCapabilitySet.Parse(master.CAPABILITIES));

    public static IReadOnlyDictionary<string, int> Of(AssignedLicenseModel assignment) =>
        Parse(assignment.QUANTITIES) ?? FromLegacy(assignment.NUMBER_OF_CONNECTIONS, assignment.ALLOWED_BROWSER_CONNECTIONS, LicenseCapabilitySet.Parse(assignment.CAPABILITIES));

    /// <summary>What one grant gives: its quantities, else what was granted the old way, filtered by its capability choice.</summary>
    public static IReadOnlyDictionary<string, int> Of(MasterLicenseModel master, AssignedLicenseModel assignment) =>
        Parse(assignment.QUANTITIES)
        ?? FromLegacy(assignment.NUMBER_OF_CONNECTIONS, assignment.ALLOWED_BROWSER_CONNECTIONS,
            LicenseCapabilitySet.Effective(master, assignment));

    /// <summary>Every key present, 0 when a license does not grant it, so a consumer can total without checking presence.</summary>
    public static IReadOnlyDictionary<string, int> Sum(IEnumerable<IReadOnlyDictionary<string, int>> allocations)
    {
        var total = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (var allocation in allocations)
        {
            foreach (var key in All)
            {
                // Every key in All is written even when no allocation has it; an empty input gives
                // an empty dictionary.
                total[key] = Get(total, key) + Get(allocation, key);
            }
        }

        return total;
    }

    /// <summary>
    /// The per-core items this allocation asks for more of than is licensed.
    /// </summary>
    public static IReadOnlyList<LicenseItemOverage> Over(
        IReadOnlyDictionary<string, int> licensed, IReadOnlyDictionary<string, int> assigned) =>
        PerCore
            .Where(k => Get(assigned, k) > Get(licensed, k))
            .Select(k => new LicenseItemOverage(k, Get(assigned, k), Get(licensed, k)))
            .ToArray();

    /// <summary>
    /// The quantities as the core hears them: every known key, 0 where it is missing.
    /// </summary>
    public static LicenseQuantities ToProto(IReadOnlyDictionary<string, int> quantities)
    {
        var proto = new LicenseQuantities();
        foreach (var key in All)
        {
            // Every key is sent, even when it is 0, so the core receives the full list and never
            // has to treat a missing key differently.
            proto.ITEMS.Add(new LicenseQuantity { ITEM = key, QUANTITY = Get(quantities, key) });
        }

        return proto;
    }

    /// <summary>The quantities a license info carries, or null when it carries none.</summary>
    public static IReadOnlyDictionary<string, int>? FromProto(LicenseInfo? info)
    {
        LicenseQuantities? quantities = info?.QUANTITIES;
        // A null QUANTITIES means none were sent; an empty list gives an empty dictionary instead.
        return quantities == null
            ? null
            : Clean(quantities.ITEMS.Select(q => new KeyValuePair<string, int>(q.ITEM, q.QUANTITY)));
    }

    /// <summary>The item name as it is read back: plain words, not code identifiers.</summary>
    public static string Label(string key) => key switch
    {
        InterfaceChannels => "interface channels",
        RecordingChannels => "recording channels",
        SipClients => "SIP clients",
        BrowserClients => "browser clients",
        AudioPfChannels => "audio forwarding channels",
        VideoPfStreams => "video forwarding streams",
        DataPfStreams => "data forwarding streams",
        IntrameshCores => "intramesh cores",
        EncryptionCores => "encryption cores",
        RedundancyClusters => "redundancy clusters",
        Transcription => "transcription",
        EventScheduling => "event scheduling",
        _ => key,
    };

    public static string Describe(IEnumerable<LicenseItemOverage> over) =>
        string.Join(", ", over.Select(o => $"{o.Assigned} {Label(o.Item)} ({o.Licensed} licensed)"));
}
