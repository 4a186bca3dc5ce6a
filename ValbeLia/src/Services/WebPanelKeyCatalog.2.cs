/*
 * Builds the list of targets a web panel key can point at, and maps stored key targets back onto
 * that list. ScopeOf turns a role into the junctions it covers, along with each junction's
 * instance id and instance name. Options uses that scope to collect party lines, web panel users,
 * duplex stream channels and standalone audio entities, keeping only types the owning instance
 * allows, and returns them sorted. Describe takes the list from Options and finds the entry that
 * matches a stored target. ParseAllowed and FormatAllowed convert between the stored comma string
 * and a token list.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Seeding;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Builds the option list for web panel keys: party lines, web panel users,
/// duplex stream channels and directed audio entities.
/// </summary>
public class WebPanelKeyCatalog
{
    /// <summary>
    /// These three tokens stand for kinds that are not single entity types; every other token is an
    /// EntityType name, and all checks against allowed sets compare ordinally.
    /// </summary>
    public const string PartyLineToken = "PartyLine";
    public const string WebUserToken = "WebUser";
    public const string DuplexStreamToken = "DuplexStream";

    /// <summary>
    /// Target types allowed when an instance stores no list of its own.
    /// One option carries both a talk and a listen reference; the key's
    /// direction picks which one applies.
    /// </summary>
    public static readonly string[] DefaultAllowedTypes =
    { PartyLineToken, WebUserToken, DuplexStreamToken };

    /// <summary>Audio entity types treated as plain directed channels.</summary>
    private static readonly EntityType[] SelectableEntityTypes =
    {
        EntityType.Outbound, EntityType.Inbound, EntityType.Input, EntityType.Output,
        EntityType.Wav, EntityType.Tone, EntityType.SIP, EntityType.WebRTC,
        EntityType.StreamRouting, EntityType.PacketForwarding, EntityType.WavRecording
    };

    /// <summary>Every target type token with its display label.</summary>
    public static IReadOnlyList<WebPanelKeyTargetTypeDto> AllTypes { get; } = ((EntityType[])Enum.GetValues(typeof(EntityType)))
        .Select(t => new WebPanelKeyTargetTypeDto { Token = t.ToString(), Label = GroupName(t) })
        .ToList();

    /// <summary>Section header for a channel-type direction option.</summary>
    public static string GroupName(EntityType type) => type switch
    {
        EntityType.StreamRouting => "Stream routing channels",
        EntityType.PacketForwarding => "Packet forwarding channels",
        EntityType.WavRecording => "Recordings",
        EntityType.Outbound => "Outbound stream channels",
        EntityType.Inbound => "Inbound stream channels",
        EntityType.Input => "Input devices",
        EntityType.Output => "Output devices",
        EntityType.Wav => "Audio files",
        EntityType.Tone => "Tones",
        EntityType.SIP => "SIP channels",
        EntityType.WebRTC => "WebRTC channels",
        EntityType.AudioChannel => "Audio channels",
        _ => type.ToString()
    };

    /// <summary>Default tag suggested for this channel type.</summary>
    private static string SuggestedTag(EntityType type) => type switch
    {
        EntityType.Wav => "WAV",
        EntityType.Tone => "TONE",
        EntityType.SIP => "SIP",
        EntityType.Input or EntityType.Output => "DEVICE",
        _ => "STREAM",
    };

    /// <summary>Parses the stored comma list. Empty/NULL falls back to <see cref="DefaultAllowedTypes"/>.</summary>
    public static List<string> ParseAllowed(string? stored)
    {
        // Null, empty and whitespace-only values all yield a fresh copy of the three default
        // tokens.
        if (string.IsNullOrWhiteSpace(stored)) return DefaultAllowedTypes.ToList();
        // Tokens are not validated here, so " Wav, ,foo" yields ["Wav", "foo"]; unknown tokens are
        // simply never matched later.
        return stored.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    }

    /// <summary>Normalizes a token list back to the stored comma form.</summary>
    public static string FormatAllowed(IEnumerable<string> types)
    {
        // Tokens come from the EntityType names plus the three synthetic tokens. Matching is
        // case-sensitive, and duplicates collapse to their first occurrence.
        var known = AllTypes.Select(t => t.Token).Concat(DefaultAllowedTypes).ToHashSet(StringComparer.Ordinal);
        // Example: ["SIP", "foo", "SIP", "PartyLine"] gives "SIP,PartyLine". An empty result
        // string reads back through ParseAllowed as the defaults, not as "nothing allowed".
        return string.Join(",", types.Where(known.Contains).Distinct());
    }

    /// <summary>
    /// The junctions a role covers, with the instance name and the instance id of each junction.
    /// </summary>
    public record Scope(WebPanelRoleModel Role, List<long> JunctionIds, Dictionary<long, string> CoreNameByJunction, Dictionary<long, long> InstanceByJunction);

    /// <summary>Resolves the role's audio network configurations into a <see cref="Scope"/>.</summary>
    public static async Task<Scope> ScopeOf(AppDbContext context, WebPanelRoleModel role, CancellationToken token = default)
    {
        // If the role names one junction, only that junction is used; otherwise every junction
        // under the role's audio network configuration is used. Rows with a null Id are skipped.
        var junctions = await context.QuameniaInstanceAudioNetworkConfiguration
            .Where(j => j.Id != null
                && (role.QuameniaInstanceAudioNetworkConfigurationModelId != null
                    ? j.Id == role.QuameniaInstanceAudioNetworkConfigurationModelId
                    : j.AudioNetworkConfigurationModelId
                        == role.AudioNetworkConfigurationModelId))
            .Select(j => new { Id = j.Id!.Value, j.QuameniaInstanceModelId, j.QuameniaInstance.Name })
            .ToListAsync(token);
        // All three collections are keyed by the same junction ids, so a lookup in one can be
        // followed by a lookup in the others.
        return new Scope(role, junctions.Select(j => j.Id).ToList(),
            junctions.ToDictionary(j => j.Id, j => j.Name),
            junctions.ToDictionary(j => j.Id, j => j.QuameniaInstanceModelId));
    }

    /// <summary>Every selectable target in the scope, filtered by each instance's allowed target types.</summary>
    public static async Task<List<WebPanelKeyTargetOptionDto>> Options(AppDbContext context, Scope scope, CancellationToken token = default)
    {
        // Core names are filled in only when the scope spans several junctions, because with one
        // junction every option would carry the same name.
        var multiCore = scope.JunctionIds.Count > 1;
        var instanceIds = scope.InstanceByJunction.Values.Distinct().ToList();
        // Each instance's stored list is parsed once. ToDictionary expects at most one web panel
        // row per instance id and throws on a duplicate.
        var allowedByInstance = (await context.InstanceWebPanel
            .Where(w => instanceIds.Contains(w.QuameniaInstanceModelId))
            .Select(w => new { w.QuameniaInstanceModelId, w.AllowedKeyTargetTypes })
            .ToListAsync(token))
            .ToDictionary(w => w.QuameniaInstanceModelId,
                w => ParseAllowed(w.AllowedKeyTargetTypes).ToHashSet(StringComparer.Ordinal));
        // A junction with no known instance, or an instance with no web panel row, falls back to
        // the three default tokens.
        HashSet<string> AllowedTypes(long junctionId) =>
            scope.InstanceByJunction.TryGetValue(junctionId, out var instanceId)
                && allowedByInstance.TryGetValue(instanceId, out var allowed)
                ? allowed
                : DefaultAllowedTypes.ToHashSet(StringComparer.Ordinal);
        string? CoreName(long junctionId)
            => multiCore ? scope.CoreNameByJunction.GetValueOrDefault(junctionId) : null;
        var options = new List<WebPanelKeyTargetOptionDto>();

        // Party lines are loaded for every junction; the allowed-type filter is applied when
        // options are built below.
        var lines = await context.PartyLine
            .Where(p => scope.JunctionIds.Contains(p.QuameniaInstanceAudioNetworkConfigurationModelId))
            .Select(p => new { Id = p.Id!.Value, p.Label, p.QuameniaInstanceAudioNetworkConfigurationModelId })
            .ToListAsync(token);
        var lineIds = lines.Select(p => p.Id).ToList();
        var categories = await context.PartyLineCategory
            .Where(c => lineIds.Contains(c.PartyLineModelId))
            .Select(c => new { c.PartyLineModelId, c.Category })
            .ToListAsync(token);
        // Category names become a line's tags, grouped by line id.
        var byLine = categories
            .GroupBy(c => c.PartyLineModelId)
            .ToDictionary(g => g.Key, g => g.Select(c => c.Category).ToList());
        foreach (var p in lines.Where(p => AllowedTypes(p.QuameniaInstanceAudioNetworkConfigurationModelId).Contains(PartyLineToken)))
        {
            // A line with no categories gets empty Tags but still suggests "PL".
            var tags = byLine.GetValueOrDefault(p.Id) ?? new List<string>();
            options.Add(new WebPanelKeyTargetOptionDto
            {
                OptionKey = $"pl:{p.Id}",
                Kind = WebPanelKeyTargetKind.PartyLine,
                Label = p.Label,
                Group = "Party lines",
                TypeToken = PartyLineToken,
                CoreName = CoreName(p.QuameniaInstanceAudioNetworkConfigurationModelId),
                TalkRefId = p.Id,
                ListenRefId = p.Id,
                SuggestedTags = tags.Count > 0 ? tags : new List<string> { "PL" },
                Tags = tags,
            });
        }

        // Users are not tied to a junction here: the whole user list is added once if any junction
        // in scope allows WebUser, and it carries no core name.
        if (scope.JunctionIds.Any(j => AllowedTypes(j).Contains(WebUserToken)))
        {
            // A user qualifies if it shares the role's audio network configuration and either has
            // no junction, or the role has no junction, or both junctions match.
            var roleJunction = scope.Role.QuameniaInstanceAudioNetworkConfigurationModelId;
            var users = await context.WebPanelUser
                .Where(u => u.AudioNetworkConfigurationModelId == scope.Role.AudioNetworkConfigurationModelId
                    && (u.QuameniaInstanceAudioNetworkConfigurationModelId == null
                        || roleJunction == null
                        || u.QuameniaInstanceAudioNetworkConfigurationModelId == roleJunction))
                .Select(u => new { u.Id, u.UserId, u.DisplayName, u.Tags })
                .ToListAsync(token);
            // The label is just UserId when DisplayName is blank or equal to it; otherwise it is
            // "DisplayName (UserId)".
            options.AddRange(users.Select(u => new WebPanelKeyTargetOptionDto
            {
                OptionKey = $"user:{u.Id}",
                Kind = WebPanelKeyTargetKind.WebUser,
                Label = string.IsNullOrWhiteSpace(u.DisplayName) || u.DisplayName == u.UserId
                    ? u.UserId : $"{u.DisplayName} ({u.UserId})",
                Group = "Users",
                TypeToken = WebUserToken,
                TalkRefId = u.Id,
                ListenRefId = u.Id,
                SuggestedTags = new List<string> { "USER" },
                Tags = WebPanelKeyTags.Parse(u.Tags),
            }));
        }

        // Full entity rows are loaded because both the duplex pass and the standalone pass read
        // them.
        var entities = await context.AudioEntity
            .Where(e => scope.JunctionIds.Contains(e.QuameniaInstanceAudioNetworkConfigurationModelId)
                        && SelectableEntityTypes.Contains(e.EntityType))
            .ToListAsync(token);
        var duplexes = await context.DuplexStream
            .Where(d => scope.JunctionIds.Contains(d.QuameniaInstanceAudioNetworkConfigurationModelId))
            .Select(d => new
            {
                d.QuameniaInstanceAudioNetworkConfigurationModelId, d.SessionId,
                d.StreamName, d.NumberOfChannels
            })
            .ToListAsync(token);

        // Holds the (junction, session) pair of every duplex stream, so entities in those sessions
        // are not listed again on their own.
        var consumed = new HashSet<(long, uint)>();
        foreach (var d in duplexes)
        {
            var junction = d.QuameniaInstanceAudioNetworkConfigurationModelId;
            // Cast so the key matches the (long, uint) tuple that the standalone pass looks up.
            var session = (uint)d.SessionId;
            // Recorded before the allowed check, so entities in a duplex session stay hidden even
            // when that instance does not allow DuplexStream.
            consumed.Add((junction, session));
            if (!AllowedTypes(junction).Contains(DuplexStreamToken)) continue;
            var endpoints = entities.Where(e => e.QuameniaInstanceAudioNetworkConfigurationModelId == junction && e.SessionId == session).ToList();
            // One option per distinct channel index, in ascending order. With NumberOfChannels 2
            // and indexes 0 and 1, the labels are "Name ch 1" and "Name ch 2".
            foreach (var channel in endpoints.Select(e => e.ChannelIndex).Distinct().OrderBy(c => c))
            {
                // Talk uses the outbound entity and listen uses the inbound entity on that
                // channel; either can be missing, and then that ref is null.
                var outbound = endpoints.FirstOrDefault(e => e.ChannelIndex == channel && e.EntityType == EntityType.Outbound);
                var inbound = endpoints.FirstOrDefault(e => e.ChannelIndex == channel && e.EntityType == EntityType.Inbound);
                // A channel whose only entities are of other types, such as Wav, produces no
                // option.
                if (outbound == null && inbound == null) continue;
                options.Add(new WebPanelKeyTargetOptionDto
                {
                    OptionKey = $"duplex:{junction}:{session}:{channel}",
                    Kind = WebPanelKeyTargetKind.Entity,
                    Label = d.NumberOfChannels > 1 ? $"{d.StreamName} ch {channel + 1}" : d.StreamName,
                    Group = "Duplex streams",
                    TypeToken = DuplexStreamToken,
                    CoreName = CoreName(junction),
                    TalkRefId = outbound?.Id,
                    ListenRefId = inbound?.Id,
                    SuggestedTags = new List<string> { "DUPLEX" },
                });
            }
        }

        // Remaining entities are allowed by their enum name. None of the three default tokens is a
        // selectable type name, so these appear only when an instance stores a list that names
        // their types.
        foreach (var e in entities)
        {
            var junction = e.QuameniaInstanceAudioNetworkConfigurationModelId;
            if (consumed.Contains((junction, e.SessionId))) continue;
            if (!AllowedTypes(junction).Contains(e.EntityType.ToString())) continue;
            // A BiDirectional entity fills both refs; an entity with any direction other than
            // Outbound, Inbound or BiDirectional is dropped.
            var isOutbound = e.AudioDirection is AudioDirection.Outbound or AudioDirection.BiDirectional;
            var isInbound = e.AudioDirection is AudioDirection.Inbound or AudioDirection.BiDirectional;
            if (!isOutbound && !isInbound) continue;
            options.Add(new WebPanelKeyTargetOptionDto
            {
                OptionKey = $"entity:{e.Id}",
                Kind = WebPanelKeyTargetKind.Entity,
                Label = e.Label,
                Group = GroupName(e.EntityType),
                TypeToken = e.EntityType.ToString(),
                CoreName = CoreName(junction),
                TalkRefId = isOutbound ? e.Id : null,
                ListenRefId = isInbound ? e.Id : null,
                SuggestedTags = new List<string> { SuggestedTag(e.EntityType) },
            });
        }

        // Party lines, users and duplex streams come first in that order. All other groups follow
        // alphabetically, and labels are sorted within each group, case-insensitively.
        return options
            .OrderBy(o => GroupOrder(o.Group))
            .ThenBy(o => o.Group, StringComparer.OrdinalIgnoreCase)
            .ThenBy(o => o.Label, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Any group not listed here, including every entity type group, shares rank 3.
    /// </summary>
    private static int GroupOrder(string group) => group switch
    {
        "Party lines" => 0,
        "Users" => 1,
        "Duplex streams" => 2,
        _ => 3
    };

    /// <summary>Resolves a stored target back to its current display label/group.</summary>
    public static WebPanelKeyTargetDto? Describe(WebPanelRoleKeyTargetModel target, IReadOnlyList<WebPanelKeyTargetOptionDto> options)
    {
        // Duplex options have Kind Entity, so a duplex key also reads AudioEntityModelId.
        var refId = target.Kind switch
        {
            WebPanelKeyTargetKind.PartyLine => target.PartyLineModelId,
            WebPanelKeyTargetKind.WebUser => target.WebPanelUserModelId,
            _ => target.AudioEntityModelId
        };
        // A target without a reference id for its kind cannot be described, so null is returned.
        if (refId == null) return null;
        var talk = target.Direction == WebPanelKeyDirection.Talk;
        // The direction chooses the ref to compare. A duplex talk key matches through its outbound
        // entity id, and a listen key through its inbound id; the first match wins.
        var match = options.FirstOrDefault(o => o.Kind == target.Kind
            && (talk ? o.TalkRefId : o.ListenRefId) == refId);
        // An unmatched target is still returned, with a "missing:" key, the "Unavailable" group
        // and a fallback label, so keys pointing outside the current options stay visible.
        return new WebPanelKeyTargetDto
        {
            Id = target.Id,
            Direction = target.Direction,
            Kind = target.Kind,
            RefId = refId.Value,
            OptionKey = match?.OptionKey ?? $"missing:{target.Kind}:{refId}",
            Label = match?.Label ?? FallbackLabel(target),
            Group = match?.Group ?? "Unavailable",
            CoreName = match?.CoreName,
        };
    }

    /// <summary>
    /// Uses the navigation's label or user id when it is non-null; otherwise it uses a generic word
    /// for the kind.
    /// </summary>
    private static string FallbackLabel(WebPanelRoleKeyTargetModel target) => target.Kind switch
    {
        WebPanelKeyTargetKind.PartyLine => target.PartyLine?.Label ?? "Party line",
        WebPanelKeyTargetKind.WebUser => target.WebPanelUser?.UserId ?? "User",
        _ => target.AudioEntity?.Label ?? "Channel"
    };
}
