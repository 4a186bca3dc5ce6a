/*
 * Builds the catalogue of key targets that a web panel role may assign, and turns stored key
 * targets back into display entries. ScopeOf resolves a role to its junction ids, the core name of
 * each junction and the instance that owns it. Options takes that Scope and queries party lines,
 * panel users, duplex streams and channel entities. It filters each one by the allow list of the
 * owning junction's instance, then returns the options sorted by group and label. Describe matches
 * a saved target against that option list and builds a placeholder entry when nothing matches.
 * ParseAllowed and FormatAllowed convert the comma-separated allow list between its stored form
 * and a list of tokens.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Seeding;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// The catalogue of assignable keys for a web panel role. A key targets a
/// party line, a panel user, a duplex stream or a single audio channel, and
/// carries talk and listen sides. The catalogue is scoped to where the role is
/// visible, and to the target types each web panel instance allows.
/// </summary>
public class WebPanelKeyCatalog
{
    /// <summary>Target type tokens as stored in a web panel's allow list.</summary>
    public const string PartyLineToken = "PartyLine";
    public const string WebUserToken = "WebUser";
    public const string DuplexStreamToken = "DuplexStream";

    /// <summary>The token set for an instance whose key types are unset.</summary>
    public static readonly string[] DefaultAllowedTypes =
        [PartyLineToken, WebUserToken, DuplexStreamToken];

    /// <summary>
    /// The channel-backed entity types assignable as keys.
    /// </summary>
    private static readonly EntityType[] SelectableEntityTypes =
        [EntityType.InboundChannel, EntityType.OutboundChannel,
         EntityType.InputDevice, EntityType.OutputDevice,
         EntityType.AudioFileChannel, EntityType.ToneChannel, EntityType.SipChannel,
         EntityType.WebRtcChannel, EntityType.StreamRoutingChannel,
         EntityType.PacketForwardingChannel, EntityType.AudioRecording,
         EntityType.DuplexStream];

    /// <summary>
    /// The three special tokens come first, then one entry per selectable entity type, in array
    /// order. Each of those entries uses the enum name as its token and GroupName as its label.
    /// </summary>
    public static IReadOnlyList<WebPanelKeyTargetTypeDto> AllTypes { get; } =
        new List<WebPanelKeyTargetTypeDto>
        {
            new() { Token = PartyLineToken, Label = "Party lines" },
            new() { Token = WebUserToken, Label = "Web and mobile users" },
            new() { Token = DuplexStreamToken, Label = "Duplex streams" },
        }.Concat(SelectableEntityTypes.Select(t => new WebPanelKeyTargetTypeDto
        {
            Token = t.ToString(),
            Label = GroupName(t),
        })).ToList();

    /// <summary>
    /// Supplies the labels both for the type list and for the Group of channel options. Any enum
    /// value not listed falls back to its own name.
    /// </summary>
    public static string GroupName(EntityType type) => type switch
    {
        EntityType.InboundChannel => "Inbound stream channels",
        EntityType.OutboundChannel => "Outbound stream channels",
        EntityType.InputDevice => "Input devices",
        EntityType.OutputDevice => "Output devices",
        EntityType.AudioFileChannel => "Audio files",
        EntityType.ToneChannel => "Tones",
        EntityType.SipChannel => "SIP channels",
        EntityType.WebRtcChannel => "WebRTC channels",
        EntityType.StreamRoutingChannel => "Stream routing channels",
        EntityType.PacketForwardingChannel => "Packet forwarding channels",
        EntityType.AudioRecording => "Recordings",
        EntityType.DuplexStream => "Audio channels",
        _ => type.ToString(),
    };

    /// <summary>
    /// The key tag suggested for a one-sided key on a channel of the given
    /// entity type. Stream channels suggest the generic STREAM tag.
    /// </summary>
    private static string SuggestedTag(EntityType type) => type switch
    {
        EntityType.ToneChannel => "TONE",
        EntityType.AudioFileChannel => "WAV",
        EntityType.SipChannel => "SIP",
        EntityType.InputDevice or EntityType.OutputDevice => "DEVICE",
        _ => "STREAM",
    };

    /// <summary>Splits a comma-separated allow list; empty falls back to all.</summary>
    public static List<string> ParseAllowed(string? stored) =>
        string.IsNullOrWhiteSpace(stored)
            ? [.. DefaultAllowedTypes]
            : [.. stored.Split(',', StringSplitOptions.TrimEntries |
                  StringSplitOptions.RemoveEmptyEntries)];

    /// <summary>
    /// Keeps only tokens that appear in AllTypes, compared case-sensitively, and drops repeats
    /// while keeping first-seen order. For example, ["WebUser","webuser","WebUser","PartyLine"]
    /// gives "WebUser,PartyLine". An empty result is stored as an empty string, which ParseAllowed
    /// later reads back as the default three tokens.
    /// </summary>
    public static string FormatAllowed(IEnumerable<string> types)
    {
        var valid = AllTypes.Select(t => t.Token).ToHashSet(StringComparer.Ordinal);
        return string.Join(",", types.Where(valid.Contains).Distinct());
    }

    /// <summary>
    /// Resolves the junctions where a role is visible: its own junction for a
    /// bound role, every junction of the cluster for a cluster role.
    /// </summary>
    public static async Task<Scope> ScopeOf(
        AppDbContext context, WebPanelRoleModel role, CancellationToken token = default)
    {
        // Starts from every junction that has an id. The branches below then narrow it in order of
        // precedence: the role's own junction first, then its cluster, then its configuration.
        var junctions = context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.Id != null);
        if (role.AtherInstanceAudioNetworkConfigurationModelId is { } own)
        {
            junctions = junctions.Where(j => j.Id == own);
        }
        else if (role.IntrameshClusterModelId is { } cluster)
        {
            // The cluster's junction ids are materialized first, so the next filter becomes a
            // Contains over an in-memory list.
            var clusterJunctions = await PartyLineScope.JunctionsOfCluster(context, cluster)
                .ToListAsync(token);
            junctions = junctions.Where(j => clusterJunctions.Contains(j.Id!.Value));
        }
        else
        {
            // A role bound to neither sees the junctions of its configuration.
            junctions = junctions.Where(j =>
                j.AudioNetworkConfigurationModelId == role.AudioNetworkConfigurationModelId);
        }

        // The instance name fetched here becomes the core name shown on options.
        var rows = await junctions
            .Select(j => new { Id = j.Id!.Value, j.AtherInstanceModelId, j.AtherInstance.Name })
            .ToListAsync(token);
        // ToDictionary throws if a junction id repeats, so each id must appear only once in the
        // rows.
        return new Scope(
            role,
            rows.Select(j => j.Id).ToList(),
            rows.ToDictionary(j => j.Id, j => j.Name),
            rows.ToDictionary(j => j.Id, j => j.AtherInstanceModelId));
    }

    /// <summary>
    /// The assignable key targets within a resolved scope, grouped and ordered
    /// for display.
    /// </summary>
    public static async Task<List<WebPanelKeyTargetOptionDto>> Options(
        AppDbContext context, Scope scope, CancellationToken token = default)
    {
        // Core names are attached to options only when the scope spans more than one junction. A
        // single-junction scope leaves CoreName null.
        var multiCore = scope.JunctionIds.Count > 1;
        var instanceIds = scope.InstanceByJunction.Values.Distinct().ToList();
        var allowedRows = await context.InstanceWebPanel
            .Where(w => instanceIds.Contains(w.AtherInstanceModelId))
            .Select(w => new { w.AtherInstanceModelId, w.AllowedKeyTargetTypes }).ToListAsync(token);
        // Keyed by instance id, so ToDictionary throws if one instance has two web panel rows.
        var allowedByInstance = allowedRows.ToDictionary(
            w => w.AtherInstanceModelId,
            w => ParseAllowed(w.AllowedKeyTargetTypes).ToHashSet());

        // Walks from junction to instance to allow set. Any missing link yields the default three
        // tokens, so such a junction offers lines, users and duplex streams but no plain channel
        // types.
        HashSet<string> AllowedAt(long junctionId) =>
            scope.InstanceByJunction.TryGetValue(junctionId, out var instance) &&
            allowedByInstance.TryGetValue(instance, out var allowed)
                ? allowed
                : DefaultAllowedTypes.ToHashSet();

        string? CoreNameOf(long junctionId) =>
            multiCore ? scope.CoreNameByJunction.GetValueOrDefault(junctionId) : null;

        var options = new List<WebPanelKeyTargetOptionDto>();
        // visibleOn maps each party line id to the junctions where it appears. linesById keeps one
        // entry per line: its label, its owning junction, and whether it is cluster-bound, which
        // marks it global.
        var visibleOn = new Dictionary<long, List<long>>();
        var linesById = new Dictionary<long, (string Label, long? Junction, bool Global)>();
        foreach (var configJunction in scope.JunctionIds)
        {
            var rows = await PartyLineScope.ForJunction(context, configJunction)
                .Select(p => new
                {
                    Id = p.Id!.Value,
                    p.Label,
                    p.AtherInstanceAudioNetworkConfigurationModelId,
                    p.IntrameshClusterModelId,
                }).ToListAsync(token);
            foreach (var p in rows)
            {
                // A line reached from several junctions is overwritten with the same data, leaving
                // one entry, while visibleOn gathers every junction it was seen on.
                linesById[p.Id] = (p.Label, p.AtherInstanceAudioNetworkConfigurationModelId, p.IntrameshClusterModelId.HasValue);
                if (!visibleOn.TryGetValue(p.Id, out var juncs))
                {
                    visibleOn[p.Id] = juncs = [];
                }
                juncs.Add(configJunction);
            }
        }
        // Tags for all collected lines are loaded in one batch rather than one query per line.
        var lineTags = await PartyLineTags.ForAsync(
            context, linesById.Keys.ToList(), token);
        // Lines are ordered by id and kept if any junction they are visible on allows party-line
        // keys.
        var lines = linesById.OrderBy(p => p.Key)
            .Select(p => new { Id = p.Key, p.Value.Label, p.Value.Junction, p.Value.Global })
            .Where(p => visibleOn[p.Id].Any(j => AllowedAt(j).Contains(PartyLineToken)));

        foreach (var p in lines)
        {
            // A line without tags gets an empty list, and its SuggestedTags fall back to "PL".
            var tags = lineTags.GetValueOrDefault(p.Id) ?? [];
            // CoreName is set only for lines bound to a junction. Cluster-wide lines have no
            // junction and show no core name.
            options.Add(new WebPanelKeyTargetOptionDto
            {
                OptionKey = $"pl:{p.Id}",
                Kind = WebPanelKeyTargetKind.PartyLine,
                Label = p.Label,
                Group = "Party lines",
                TypeToken = PartyLineToken,
                CoreName = p.Junction is { } lineJunction ? CoreNameOf(lineJunction) : null,
                TalkRefId = p.Id,
                ListenRefId = p.Id,
                SuggestedTags = tags is [] ? ["PL"] : tags,
                Tags = tags,
                IsGlobal = p.Global,
            });
        }

        // The user queries are skipped entirely when no junction allows users. Once any junction
        // allows them, users are gathered from every junction in the scope.
        var hasUsers = scope.JunctionIds.Any(j => AllowedAt(j).Contains(WebUserToken));
        if (hasUsers)
        {
            var userRows = new List<(long Id, Guid PanelUserId, string Username, string DisplayName, string Tags, bool Global)>();
            foreach (var userJunction in scope.JunctionIds)
            {
                var rows = await PanelUserScope.ForJunction(context, userJunction)
                    .Select(l => new
                    {
                        l.Id,
                        l.PanelUserId,
                        l.PanelUser.Username,
                        l.PanelUser.DisplayName,
                        l.PanelUser.Tags,
                        l.IntrameshClusterModelId,
                    }).ToListAsync(token);
                userRows.AddRange(rows.Select(l =>
                    (l.Id, l.PanelUserId, l.Username, l.DisplayName, l.Tags, l.IntrameshClusterModelId.HasValue)));
            }

            // A user reachable from several junctions is listed once, and is
            // global if any of its links is.
            var users = userRows
                .GroupBy(u => u.PanelUserId)
                .Select(g => (First: g.OrderBy(u => u.Id).First(), Global: g.Any(u => u.Global)))
                .Select(x => new
                {
                    x.First.Id,
                    x.First.PanelUserId,
                    x.First.Username,
                    x.First.DisplayName,
                    x.First.Tags,
                    x.Global,
                })
                .ToList();

            // Users are ordered by username, case-sensitively. The label shows the display name
            // with the username in brackets only when the two differ. For example, "Ann Lee" and
            // "alee" give "Ann Lee (alee)", while a blank display name gives "alee". The ref ids
            // are the lowest link id for that user.
            options.AddRange(users
                .OrderBy(u => u.Username, StringComparer.Ordinal)
                .Select(u => new WebPanelKeyTargetOptionDto
                {
                    OptionKey = $"user:{u.Id}",
                    Kind = WebPanelKeyTargetKind.WebUser,
                    Label = string.IsNullOrWhiteSpace(u.DisplayName) || u.DisplayName == u.Username
                        ? u.Username
                        : $"{u.DisplayName} ({u.Username})",
                    Group = "Users",
                    TypeToken = WebUserToken,
                    TalkRefId = u.Id,
                    ListenRefId = u.Id,
                    PanelUserId = u.PanelUserId,
                    SuggestedTags = ["USER"],
                    Tags = WebPanelKeyTags.Parse(u.Tags),
                    IsGlobal = u.Global,
                }));
        }

        // All selectable channel types in scope are loaded in one query. The allow lists are
        // applied afterwards, per junction, in the loops below.
        var channels = await context.AudioEntity
            .Where(e => scope.JunctionIds.Contains(e.AtherInstanceAudioNetworkConfigurationModelId) &&
                SelectableEntityTypes.Contains(e.EntityType))
            .ToListAsync(token);

        var duplexAll = await context.DuplexStream
            .Where(d => scope.JunctionIds.Contains(d.AtherInstanceAudioNetworkConfigurationModelId))
            .Select(d => new
            {
                d.AtherInstanceAudioNetworkConfigurationModelId,
                d.SessionId,
                d.StreamName,
                d.NumberOfChannels,
            }).ToListAsync(token);

        // These keys are later matched by junction, entity type and session to set IsShared on
        // single-channel options.
        var coveredKeys = await IntrameshScope.SharedAsync(context, scope.JunctionIds);
        // Holds the (junction, session) pair of every duplex stream. It lets the channel loop skip
        // entities that belong to a duplex session.
        var coveredPairs = new HashSet<(long, uint)>();

        foreach (var d in duplexAll)
        {
            var junction = d.AtherInstanceAudioNetworkConfigurationModelId;
            // Cast to uint so the pair matches the entities' session ids in the tuple comparisons
            // below.
            var session = (uint)d.SessionId;
            // Added before the allow check, so a duplex session's channels stay out of the
            // per-channel list even where duplex keys are not allowed.
            coveredPairs.Add((junction, session));
            if (!AllowedAt(junction).Contains(DuplexStreamToken)) continue;
            var parts = channels.Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == junction && e.SessionId == session).ToList();
            // Yields one option per distinct channel index, in ascending order.
            var channelList = parts.Select(e => e.ChannelIndex).Distinct()
                .OrderBy(c => c);
            foreach (var channel in channelList)
            {
                // The outbound entity is the talk side and the inbound entity the listen side; the
                // first match for each wins.
                var talk = parts.FirstOrDefault(e =>
                    e.ChannelIndex == channel && e.EntityType == EntityType.OutboundChannel);
                var listen = parts.FirstOrDefault(e =>
                    e.ChannelIndex == channel && e.EntityType == EntityType.InboundChannel);
                // A channel index with neither an outbound nor an inbound entity offers no key.
                if (talk is null && listen is null) continue;
                // Labels are one-based. For example, index 0 of a two-channel stream "Stage" reads
                // "Stage ch 1", while a one-channel stream reads just "Stage".
                options.Add(new WebPanelKeyTargetOptionDto
                {
                    OptionKey = $"duplex:{junction}:{session}:{channel}",
                    Kind = WebPanelKeyTargetKind.AudioEntity,
                    Label = d.NumberOfChannels > 1
                        ? $"{d.StreamName} ch {channel + 1}" : d.StreamName,
                    Group = "Duplex streams",
                    TypeToken = DuplexStreamToken,
                    CoreName = CoreNameOf(junction),
                    TalkRefId = talk?.Id,
                    ListenRefId = listen?.Id,
                    SuggestedTags = ["DUPLEX"],
                });
            }
        }

        foreach (var e in channels)
        {
            var j = e.AtherInstanceAudioNetworkConfigurationModelId;
            // Entities belonging to a duplex session were already offered, or deliberately
            // withheld, by the loop above.
            if (coveredPairs.Contains((j, e.SessionId))) continue;
            // The token checked is the enum name, the same form AllTypes and FormatAllowed use.
            if (!AllowedAt(j).Contains(e.EntityType.ToString()))
                continue;
            // Inbound entities can only be listened to, outbound ones only talked to, and duplex
            // ones both. Any other direction gives no usable side and is skipped.
            var listenEnd = e.AudioDirection is AudioDirection.Inbound or AudioDirection.Duplex;
            var talkEnd = e.AudioDirection is AudioDirection.Outbound or AudioDirection.Duplex;
            if (!talkEnd && !listenEnd) continue;
            options.Add(new WebPanelKeyTargetOptionDto
            {
                OptionKey = $"entity:{e.Id}",
                Kind = WebPanelKeyTargetKind.AudioEntity,
                Label = e.Label,
                Group = GroupName(e.EntityType),
                TypeToken = e.EntityType.ToString(),
                CoreName = CoreNameOf(j),
                TalkRefId = talkEnd ? e.Id : null,
                ListenRefId = listenEnd ? e.Id : null,
                SuggestedTags = [SuggestedTag(e.EntityType)],
                IsShared = coveredKeys.Contains(
                    (j, e.EntityType, e.SessionId)),
            });
        }

        // All channel groups share rank 3, so among themselves they sort by group name. Within a
        // group, labels sort ignoring case.
        return options.OrderBy(o => GroupOrder(o.Group))
            .ThenBy(o => o.Group)
            .ThenBy(o => o.Label, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>The catalogue's own group order: lines, users, duplex, channels.</summary>
    private static int GroupOrder(string group) => group switch
    {
        "Party lines" => 0,
        "Users" => 1,
        "Duplex streams" => 2,
        _ => 3,
    };

    /// <summary>
    /// Returns null only when the target's reference for its kind is null. Otherwise it returns an
    /// entry even when no option matches, so stale targets stay visible.
    /// </summary>
    public static WebPanelKeyTargetDto? Describe(
        WebPanelRoleKeyTargetModel target,
        IReadOnlyList<WebPanelKeyTargetOptionDto> options)
    {
        // A user target stores a panel user id, but options reference link ids, so the id is
        // translated through the user options. When no user option exists the result is 0, which
        // keeps the target from returning null.
        var refId = target.Kind switch
        {
            WebPanelKeyTargetKind.PartyLine => target.PartyLineModelId,
            WebPanelKeyTargetKind.WebUser => target.PanelUserId is { } user
                ? (long?)(options.FirstOrDefault(o =>
                    o.Kind == WebPanelKeyTargetKind.WebUser &&
                    o.PanelUserId == user)?.TalkRefId ?? 0)
                : null,
            _ => target.AudioEntityModelId,
        };
        if (refId is null) return null;

        // A talk target matches on TalkRefId and a listen target on ListenRefId. A one-sided
        // channel therefore matches only on the side it offers.
        var talk = target.Direction == WebPanelKeyDirection.Talk;
        var option = options.FirstOrDefault(o =>
            o.Kind == target.Kind &&
            (talk ? o.TalkRefId : o.ListenRefId) == refId);
        // Without a matching option, the key becomes "missing:Kind:refId", the group becomes
        // "Unavailable", and both flags default to false.
        return new WebPanelKeyTargetDto
        {
            Id = target.Id,
            Direction = target.Direction,
            Kind = target.Kind,
            RefId = refId.Value,
            OptionKey = option?.OptionKey ?? $"missing:{target.Kind}:{refId}",
            Label = option?.Label ?? FallbackLabel(target),
            Group = option?.Group ?? "Unavailable",
            CoreName = option?.CoreName,
            IsGlobal = option?.IsGlobal ?? false,
            IsShared = option?.IsShared ?? false,
        };
    }

    /// <summary>
    /// Reads navigation properties, which are null unless the caller loaded them. In that case a
    /// generic word per kind is used.
    /// </summary>
    private static string FallbackLabel(WebPanelRoleKeyTargetModel target) => target.Kind switch
    {
        WebPanelKeyTargetKind.PartyLine => target.PartyLine?.Label ?? "Party line",
        WebPanelKeyTargetKind.WebUser => target.PanelUser?.Username ?? "User",
        _ => target.AudioEntity?.Label ?? "Channel",
    };

    /// <summary>A role's visibility resolved to its junctions.</summary>
    public record Scope(
        WebPanelRoleModel Role,
        List<long> JunctionIds,
        Dictionary<long, string> CoreNameByJunction,
        Dictionary<long, long> InstanceByJunction);
}
