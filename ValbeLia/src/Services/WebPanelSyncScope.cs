using Microsoft.EntityFrameworkCore;
using System.Text.Json;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Seeding;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;
using WebPanelVideoSourceKind = ValbeLia.Protos.VideoSourceKind;

namespace ValbeLia.Services;

// Everything that decides WHAT one core is allowed to send a WebPanel — pulled out of PanelGateway so a unit
// test can drive it with plain lists instead of a database, a gRPC channel and the whole gateway.
//
// NOTHING is hosted here: no gRPC call, no unit of work, no channel. The caller loads the rows, calls a
// method, and sends whatever it gets back — which is the whole reason it is safely testable.
public static class WebPanelSyncScope
{
    public static readonly string[] VideoSourceKinds = ["Webcam", "InboundStream", "File"];

    // Read the video stanza back out of VideoSourcesJson. An empty, missing or malformed column gives an
    // empty list.
    public static List<WebPanelRoleVideoSourceDto> ReadVideoSources(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return [];
        }

        try
        {
            // A JSON literal `null` deserializes to null and also gives an empty list.
            return System.Text.Json.JsonSerializer.Deserialize<List<WebPanelRoleVideoSourceDto>>(json) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    // The video stanza one role carries — null when that role has nothing set, so the caller sends the
    // DEFAULT (no video at all). A null is deliberately NOT "everything sendable": the panel holds the
    // stanza, and an absent one must give it nothing instead of everything the core has.
    public static WebRoleVideo? ToVideo(WebPanelRoleModel role)
    {
        var sources = ReadVideoSources(role.VideoSourcesJson);

        // The raw entry count is checked here, before invalid entries are filtered out below.
        if (!role.AllowCameraShare && role.MaxVideoWindows == 0 && role.MaxVideoKbps == 0 && sources.Count == 0)
        {
            return null;
        }

        var video = new WebRoleVideo
        {
            AllowCameraShare = role.AllowCameraShare,
            MaxWindows = (uint)Math.Max(0, role.MaxVideoWindows),
            MaxKbps = (uint)Math.Max(0, role.MaxVideoKbps)
        };

        foreach (var source in sources)
        {
            var kind = VideoMapping.SourceKindToProto(source.Kind);
            // Unknown kinds and ids outside 1..uint.MaxValue are dropped, so the cast below cannot
            // wrap. A stanza holding only dropped entries still yields a video object with no
            // sources.
            if (kind == WebPanelVideoSourceKind.VideoSourceUnknown ||
                source.SessionId <= 0 || source.SessionId > uint.MaxValue)
            {
                continue;
            }

            video.Sources.Add(new VideoSource { Kind = kind, SessionId = (uint)source.SessionId });
            // SourceLabels runs in parallel with Sources, index for index. A null label becomes ""
            // to keep both lists the same length, because a protobuf repeated string rejects null.
            video.SourceLabels.Add(source.Label ?? "");
        }

        return video;
    }

    // Hand every dispatched role its video stanza. Roles without any video setting keep the panel's
    // built-in default.
    public static void AttachVideo(IEnumerable<WebRole> protoRoles, IEnumerable<WebPanelRoleModel> roles, Func<long, uint> wireId)
    {
        // Every proto role needs a distinct RoleId, or ToDictionary throws ArgumentException.
        // Model roles whose wire id matches no proto role are skipped.
        var protoByRoleId = protoRoles.ToDictionary(r => r.RoleId);

        foreach (var roleModel in roles)
        {
            if (!protoByRoleId.TryGetValue(wireId(roleModel.Id), out var protoRole))
            {
                continue;
            }

            var video = ToVideo(roleModel);

            if (video != null)
            {
                protoRole.Video = video;
            }
        }
    }

    // Hand every dispatched role its panel-encryption mode (PE-3), same shape as AttachVideo: the
    // panel core is the only consumer, so mesh-side cores receive it and ignore it.
    public static void AttachSecurity(IEnumerable<WebRole> protoRoles, IEnumerable<WebPanelRoleModel> roles, Func<long, uint> wireId)
    {
        var protoByRoleId = protoRoles.ToDictionary(r => r.RoleId);

        foreach (var roleModel in roles)
        {
            if (!protoByRoleId.TryGetValue(wireId(roleModel.Id), out var protoRole))
            {
                continue;
            }

            protoRole.PanelEncryption = (PanelEncryption)roleModel.PanelEncryption;
        }
    }

    // Hand every dispatched role its panel media profiles: the operator-chosen WebRTC/video
    // resolution targets the panel core pins its outgoing streams to. Same shape as AttachVideo —
    // the panel core is the only consumer, so other cores receive and ignore them (an unset field
    // leaves the core on its built-in defaults).
    public static void AttachMedia(IEnumerable<WebRole> protoRoles, IEnumerable<WebPanelRoleModel> roles, Func<long, uint> wireId)
    {
        var protoByRoleId = protoRoles.ToDictionary(r => r.RoleId);

        foreach (var roleModel in roles)
        {
            if (!protoByRoleId.TryGetValue(wireId(roleModel.Id), out var protoRole))
            {
                continue;
            }

            var audioProfile = PanelMediaProfiles.AudioProto(roleModel.AudioProfileJson);

            if (audioProfile != null)
            {
                protoRole.AudioProfile = audioProfile;
            }

            var videoProfile = PanelMediaProfiles.VideoProto(roleModel.VideoProfileJson);

            if (videoProfile != null)
            {
                protoRole.VideoProfile = videoProfile;
            }
        }
    }

    // Hand every dispatched role its RMK policy: the permission plus whichever DIRECT party
    // lines and W-URLs the role has been given, each already filtered down to the permitted sets.
    public static void AttachRmk(
        IEnumerable<WebRole> protoRoles,
        IEnumerable<WebPanelRoleModel> roles,
        IEnumerable<WebPanelRoleRmkPartyLineModel> rmkLines,
        IEnumerable<WebPanelRoleRmkUserModel> rmkUsers,
        IReadOnlySet<long> visibleLines,
        IReadOnlyDictionary<long, long?> partyLineJunction,
        IReadOnlySet<Guid> visibleUsers,
        Func<long, uint> wireId)
    {
        var protoByRoleId = protoRoles.ToDictionary(r => r.RoleId);
        // Line ids are deduplicated and sorted so repeated rows do not repeat on the wire and the
        // order stays stable.
        var linesByRole = rmkLines
            .GroupBy(x => x.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.Select(x => x.PartyLineModelId).Distinct().OrderBy(x => x).ToList());
        var usersByRole = rmkUsers
            .GroupBy(x => x.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.ToList());

        foreach (var roleModel in roles)
        {
            // An Off role gets no Rmk stanza at all, so any RMK lines or users stored for it are
            // never sent.
            if (roleModel.RmkPermission == WebPanelRmkPermission.Off)
            {
                continue;
            }

            if (!protoByRoleId.TryGetValue(wireId(roleModel.Id), out var protoRole))
            {
                continue;
            }

            var rmk = new WebRoleRmk { Permission = (RoleRmkPermission)roleModel.RmkPermission };

            // Pick per permission exactly what that permission supports: a list ignored under
            // the current permission must never widen it.
            if (roleModel.RmkPermission == WebPanelRmkPermission.PartyLines &&
                linesByRole.TryGetValue(roleModel.Id, out var lineIds))
            {
                // A role without a junction is not tied to any core, so the origin check below
                // never removes one of its lines.
                var junctionId = roleModel.AtherInstanceAudioNetworkConfigurationModelId;

                foreach (var lineId in lineIds)
                {
                    // A null `visibleLines` disables this filter here, unlike in MeshRoles, which
                    // needs a non-null set.
                    if (visibleLines is not null && !visibleLines.Contains(lineId))
                    {
                        continue; // hidden from this panel (KP-2 mesh filter / mesh-only line)
                    }

                    // A W-line belongs to the mesh instance behind the junction cable it registers on
                    // — only hand it to cores that CAN send it: its origin junction plus lines without
                    // a known origin.
                    if (junctionId.HasValue
                        && partyLineJunction.TryGetValue(lineId, out var originJunctionId)
                        && originJunctionId is long origin
                        && origin != junctionId.Value)
                    {
                        continue;
                    }

                    rmk.PartyLineIds.Add(wireId(lineId));
                }
            }

            if (roleModel.RmkPermission == WebPanelRmkPermission.Users &&
                usersByRole.TryGetValue(roleModel.Id, out var userRows))
            {
                // Rows whose PanelUser is not loaded are skipped. The ordinal sort by username
                // makes the output order independent of culture and row order.
                foreach (var user in userRows
                    .Where(u => u.PanelUser is not null)
                    .OrderBy(u => u.PanelUser!.Username, StringComparer.Ordinal))
                {
                    if (visibleUsers is not null && !visibleUsers.Contains(user.PanelUserId))
                    {
                        continue;
                    }

                    var name = user.PanelUser!.Username;

                    // Two rows with the same username go out once.
                    if (!rmk.WebUserIds.Contains(name))
                    {
                        rmk.WebUserIds.Add(name);
                    }
                }
            }

            protoRole.Rmk = rmk;
        }
    }

    // The instances running `configurationId` — THIS instance's configuration, the one whose snapshot is
    // being sent: those whose active junction (see ActiveJunction) belongs to it, ordered by id. No
    // instance running it gives an empty list.
    public static List<long> CoresRunning(IEnumerable<AtherInstanceAudioNetworkConfigurationModel> junctions, long configurationId)
    {
        return junctions
            .GroupBy(j => j.AtherInstanceModelId)
            .Where(g =>
            {
                var instance = ActiveJunction(g);

                return instance is not null && instance.AudioNetworkConfigurationModelId == configurationId;
            })
            .Select(g => g.Key)
            .OrderBy(id => id)
            .ToList();
    }

    // A mesh instance's ACTIVE cable — the precedence winner: the cable with the most recent LastAppliedAt
    // stamp, falling back to the lowest Id when none carries one. One instance can carry cables of several
    // configurations while they are switched between; exactly one of them is the one anyone is talking on.
    // Null when no cable of the instance is dispatched.
    public static AtherInstanceAudioNetworkConfigurationModel? ActiveJunction(IEnumerable<AtherInstanceAudioNetworkConfigurationModel> junctionsOfInstance)
    {
        // Cables with a null Id are not dispatched and never count, so an instance holding only
        // such cables has no active junction.
        var dispatched = junctionsOfInstance.Where(j => j.Id is not null).ToList();

        if (dispatched.Count == 0)
        {
            return null;
        }

        // A stamped cable always beats an unstamped one, even one with a lower Id; the lowest-Id
        // fallback applies only when no dispatched cable has a LastAppliedAt. Of two stamped
        // cables the later stamp wins.
        return dispatched
            .Where(j => j.LastAppliedAt is not null)
            .OrderByDescending(j => j.LastAppliedAt)
            .FirstOrDefault()
            ?? dispatched.OrderBy(j => j.Id).First();
    }

    // Every distinct role that should reach ANY core — including a standalone one — with the party
    // lines this core may send for it.
    public static List<WebRole> MeshRoles(
        IEnumerable<WebPanelRoleModel> roles,
        IEnumerable<WebPanelRolePartyLineModel> rolePartyLines,
        IReadOnlyDictionary<long, long?> partyLineJunction,
        IReadOnlySet<long> visibleLines,
        IReadOnlyDictionary<long, string> coreNameByJunction,
        Func<long, uint> wireId)
    {
        var linesByRole = rolePartyLines
            .GroupBy(x => x.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.Select(x => x.PartyLineModelId).ToList());

        var result = new List<WebRole>();

        // Roles are sorted by Id so the same input always produces the same role list.
        foreach (var roleModel in roles.OrderBy(r => r.Id))
        {
            // Ids are already the dispatched distinct roles, so several core-role rows share a
            // name: suffix the owning core's name to keep the panel's list readable.
            string name = roleModel.AtherInstanceAudioNetworkConfigurationModelId is long id
                          && coreNameByJunction.TryGetValue(id, out var coreName)
                ? $"{roleModel.Name} ({coreName})"
                : roleModel.Name;

            var role = new WebRole
            {
                RoleId = wireId(roleModel.Id),
                Name = name,
                AllPartyLines = false
            };

            var junctionId = roleModel.AtherInstanceAudioNetworkConfigurationModelId;

            // Repeated pairing rows would otherwise send the same line twice.
            foreach (var lineId in (linesByRole.TryGetValue(roleModel.Id, out var ids)
                         ? ids
                         : [])
                     .Distinct()
                     .OrderBy(x => x))
            {
                // `visibleLines` must be non-null here, since it is dereferenced without a null
                // check.
                if (!visibleLines.Contains(lineId))
                {
                    continue; // hidden from this panel (KP-2 mesh filter / mesh-only line)
                }

                // A party line belongs to the mesh instance behind the junction cable it registers on,
                // not to every core its junction COLUMN can still see — so a pairing is only sent by
                // the core of the line's own junction.
                if (junctionId.HasValue
                    && partyLineJunction.TryGetValue(lineId, out var originJunctionId)
                    && originJunctionId is long origin
                    && origin != junctionId.Value)
                {
                    continue;
                }

                role.PartyLineIds.Add(wireId(lineId));
            }

            result.Add(role);
        }

        return result;
    }

    // The pairings a role actually sends. Keys supersede: if ANY key of a role assigns party lines,
    // those assignments become the role's line set and the role's own pairings are dropped.
    public static List<WebPanelRolePartyLineModel> EffectiveRolePartyLines(
        IEnumerable<WebPanelRolePartyLineModel> stored,
        IEnumerable<WebPanelRoleKeyModel> keys,
        ISet<long> rolesWithKeys)
    {
        // A role listed in `rolesWithKeys` loses all its stored pairings, even when its keys
        // assign no party line; it then ends with no lines at all. RMK keys never add lines.
        // Duplicate (role, line) pairs collapse to one row, with a stored row kept ahead of a
        // key-derived one.
        return stored
            .Where(x => !rolesWithKeys.Contains(x.WebPanelRoleId))
            .Concat(keys
                .Where(k => rolesWithKeys.Contains(k.WebPanelRoleId) && !k.Rmk)
                .SelectMany(k => k.Targets
                    .Where(t => t.Kind == WebPanelKeyTargetKind.PartyLine && t.PartyLineModelId is not null)
                    .Select(t => new WebPanelRolePartyLineModel
                    {
                        WebPanelRoleId = k.WebPanelRoleId,
                        PartyLineModelId = t.PartyLineModelId!.Value
                    })))
            .GroupBy(x => (x.WebPanelRoleId, x.PartyLineModelId))
            .Select(g => g.First())
            .ToList();
    }

    // Hand every key-bearing role its pages and keys. A target this core cannot send (hidden line,
    // unmapped entity, user outside the visible set) is left off its key; the key itself still goes.
    public static void AttachKeys(
        IEnumerable<WebRole> protoRoles,
        IEnumerable<WebPanelRoleModel> roles,
        IEnumerable<WebPanelRolePageModel> pages,
        IEnumerable<WebPanelRoleKeyModel> keys,
        bool intramesh,
        IReadOnlySet<long> visibleLines,
        IReadOnlyDictionary<long, int> meshCoreIdByJunction,
        Func<long, uint> wireId,
        // The mesh core's ROOM-3 user-membership filter for panel-user targets; null sends every
        // user target.
        IReadOnlySet<Guid>? visibleUsers = null)
    {
        var protoByRoleId = protoRoles.ToDictionary(r => r.RoleId);
        var pagesByRole = pages.GroupBy(p => p.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.OrderBy(p => p.Position).ToList());
        var keysByRole = keys.GroupBy(k => k.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.ToList());

        foreach (var roleModel in roles)
        {
            if (!protoByRoleId.TryGetValue(wireId(roleModel.Id), out var protoRole))
            {
                continue;
            }

            // A role with keys but no pages sends nothing and keeps HasKeys false.
            if (!pagesByRole.TryGetValue(roleModel.Id, out var rolePages) || rolePages.Count == 0)
            {
                continue; // no keys anywhere in this role: the core keeps its built-in zones
            }

            protoRole.HasKeys = true;

            for (var i = 0; i < rolePages.Count; i++)
            {
                // Positions are renumbered from the sorted order rather than copied. For example,
                // stored positions 3, 7 and 10 go out as 0, 1 and 2, and tied positions keep their
                // input order.
                protoRole.Pages.Add(new WebRolePage
                {
                    PageId = wireId(rolePages[i].Id),
                    Name = rolePages[i].Name,
                    Position = (uint)i
                });
            }

            // Page Ids must be unique within a role; a duplicate makes ToDictionary throw.
            var pageIndex = rolePages.Select((p, i) => (p.Id, i)).ToDictionary(x => x.Id, x => x.i);
            var roleKeys = keysByRole.GetValueOrDefault(roleModel.Id) ?? [];

            // Keys are grouped in page order, then by their own Position, with Id as the final
            // tie-break so the output is stable. The int.MaxValue fallback only orders keys on
            // unknown pages, which the next check drops.
            foreach (var key in roleKeys
                         .OrderBy(k => pageIndex.GetValueOrDefault(k.WebPanelRolePageId, int.MaxValue))
                         .ThenBy(k => k.Position)
                         .ThenBy(k => k.Id))
            {
                // A key whose page is not among this role's pages is skipped: the panel simply never
                // learns about it.
                if (!pageIndex.ContainsKey(key.WebPanelRolePageId))
                {
                    continue;
                }

                var wireKey = new WebRoleKey
                {
                    KeyId = wireId(key.Id),
                    Label = key.Label,
                    PageId = wireId(key.WebPanelRolePageId),
                    Position = (uint)Math.Max(0, key.Position),
                    AllowCallSignal = key.AllowCallSignal,
                    Priority = (int)key.Priority + 1,
                    TextMessaging = (KeyTextMessaging)key.TextMessaging,
                    Rmk = key.Rmk
                };

                wireKey.Tags.AddRange(WebPanelKeyTags.Parse(key.Tags));

                foreach (var target in key.Targets.OrderBy(t => t.Id))
                {
                    // Talk→W user key (ROOM-4): the key drives a panel user's room. The ROOM-3 membership
                    // filter applies the same as to audio keys.
                    if (target.Kind == WebPanelKeyTargetKind.WebUser && visibleUsers is not null
                        && target.PanelUserId is { } userId && !visibleUsers.Contains(userId))
                    {
                        continue; // user not a member of this mesh core's instance
                    }

                    var wireTarget = ToWireTarget(target, intramesh, visibleLines, meshCoreIdByJunction, wireId);

                    if (wireTarget is null)
                    {
                        continue; // not sendable to this core (hidden line / mesh-only channel)
                    }

                    (target.Direction == WebPanelKeyDirection.Talk
                            ? wireKey.TalkTargets
                            : wireKey.ListenTargets)
                        .Add(wireTarget);
                }

                protoRole.Keys.Add(wireKey);
            }
        }
    }

    // Channel of a target, or null when this core cannot send it.
    private static WebKeyTarget? ToWireTarget(
        WebPanelRoleKeyTargetModel target,
        bool intramesh,
        IReadOnlySet<long> visibleLines,
        IReadOnlyDictionary<long, int> meshCoreIdByJunction,
        Func<long, uint> wireId)
    {
        switch (target.Kind)
        {
            case WebPanelKeyTargetKind.PartyLine:
                if (target.PartyLineModelId is not { } lineId)
                {
                    return null;
                }

                if (visibleLines is not null && !visibleLines.Contains(lineId))
                {
                    return null;
                }

                // A missing PartyLine navigation gives an empty label, because protobuf string
                // fields cannot hold null.
                return new WebKeyTarget { PartyLineId = wireId(lineId), Label = target.PartyLine?.Label ?? "" };

            case WebPanelKeyTargetKind.WebUser:
                if (target.PanelUser is not { } user)
                {
                    return null;
                }

                // `Username` is what the panel resolves against its `web_user_ids` roster; the free-form
                // DisplayName only labels the target.
                return new WebKeyTarget { WebUserId = user.Username, Label = user.DisplayName };

            case WebPanelKeyTargetKind.AudioEntity:
                if (target.AudioEntity is not { } entity)
                {
                    return null;
                }

                if (!Utilities.TryEntityTypeToProtoEntityType(entity.EntityType, out var protoEntityType))
                {
                    return null; // no proto mapping for this entity type
                }

                // Mesh entities resolve to the core id of their junction, but only for intramesh
                // (mesh) payloads — panel payloads keep core ids irrelevant and send 0.
                var coreId = intramesh && meshCoreIdByJunction.TryGetValue(
                                 entity.AtherInstanceAudioNetworkConfigurationModelId,
                                 out var meshCoreId)
                    ? meshCoreId
                    : 0;

                return new WebKeyTarget
                {
                    Channel = new AudioChannel
                    {
                        EntityType = protoEntityType,
                        SessionId = entity.SessionId,
                        ChannelIndex = (int)entity.ChannelIndex,
                        CoreId = coreId,
                        Label = entity.Label
                    },
                    Label = entity.Label
                };

            default:
                return null;
        }
    }
    // The role this operator defaults to when it connects. Only memberships on the connected core count,
    // and forced memberships are left to ForcedRole.
    public static long? DefaultRole(
        IEnumerable<WebPanelUserRoleModel> membershipsOnThisCore,
        IReadOnlyDictionary<long, WebPanelRoleModel> rolesById)
    {
        var defaults = membershipsOnThisCore
            .Where(m => m.IsDefault && !m.IsForced && rolesById.ContainsKey(m.WebPanelRoleId))
            .ToList();

        // A default membership naming a core-role wins over any other default membership.
        var chosen = defaults.FirstOrDefault(m => rolesById[m.WebPanelRoleId].AtherInstanceAudioNetworkConfigurationModelId.HasValue)
                     ?? defaults.FirstOrDefault();

        return chosen?.WebPanelRoleId;
    }

    // A forced membership on this core, if any — the hard login override on panel AND mesh cores,
    // preferring core-role membership.
    public static long? ForcedRole(
        IEnumerable<WebPanelUserRoleModel> membershipsOnThisCore,
        IReadOnlyDictionary<long, WebPanelRoleModel> rolesById)
    {
        var forced = membershipsOnThisCore
            .Where(m => m.IsForced && rolesById.ContainsKey(m.WebPanelRoleId))
            .ToList();

        // Same tie rule as DefaultRole: a core-role membership first, then input order. The
        // IsDefault flag plays no part here.
        var chosen = forced.FirstOrDefault(m => rolesById[m.WebPanelRoleId].AtherInstanceAudioNetworkConfigurationModelId.HasValue)
                     ?? forced.FirstOrDefault();

        return chosen?.WebPanelRoleId;
    }
}
