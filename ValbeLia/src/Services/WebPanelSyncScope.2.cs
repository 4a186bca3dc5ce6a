using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Seeding;

namespace ValbeLia.Services;

/// <summary>
/// Pure rules that decide who belongs to which Web Panel intramesh instance/push group,
/// and they are testable without a database or a gRPC stream.
/// </summary>
public static class WebPanelSyncScope
{
    /// <summary>
    /// The cores CCM must report healthy (directly or locally) before this core's instance is started.
    /// Two junctions referencing the same instance count once: identical configurations share one instance,
    /// so reporting the same core twice could never be satisfied.
    /// </summary>
    public static List<long> CoresRunning(IEnumerable<QuameniaInstanceAudioNetworkConfigurationModel> junctions, long configurationId)
    {
        // Grouping by instance makes each instance count once however many junctions point at it.
        // Ascending order keeps the list the same for the same input.
        return junctions
            .GroupBy(j => j.QuameniaInstanceModelId)
            .Where(g => ActiveJunction(g)?.AudioNetworkConfigurationModelId == configurationId)
            .Select(g => g.Key)
            .OrderBy(id => id)
            .ToList();
    }

    /// <summary>
    /// The junction whose Web Panel definition made it into the running instance: the most recently applied
    /// one; when it has never been applied, the one with the lowest identifier.
    /// </summary>
    public static QuameniaInstanceAudioNetworkConfigurationModel ActiveJunction(IEnumerable<QuameniaInstanceAudioNetworkConfigurationModel> junctionsOfInstance)
    {
        // Junctions without an Id count as never applied. When none has one this returns null, and
        // CoresRunning then leaves that instance out, since null never equals a configuration id.
        List<QuameniaInstanceAudioNetworkConfigurationModel> applied = junctionsOfInstance.Where(j => j.Id.HasValue).ToList();
        if (applied.Count == 0) return null;

        QuameniaInstanceAudioNetworkConfigurationModel lastApplied = applied
            .Where(j => j.LastAppliedAt.HasValue)
            .OrderByDescending(j => j.LastAppliedAt)
            .FirstOrDefault();

        // Id!.Value cannot throw here because every entry in applied was filtered on Id.HasValue.
        // Ties on LastAppliedAt are settled by input order, because OrderByDescending is a stable
        // sort.
        return lastApplied ?? applied.OrderBy(j => j.Id!.Value).First();
    }

    /// <summary>
    /// The intramesh roles of one instance: one role per stored role, named with its core when it has one,
    /// its party-line references resolved to the wire identifiers of the instance's cores. A party line owned
    /// by another junction than the role's, or not bridged into the instance, is dropped.
    /// </summary>
    public static List<WebRole> MeshRoles(
        IEnumerable<WebPanelRoleModel> roles,
        IEnumerable<WebPanelRolePartyLineModel> rolePartyLines,
        IReadOnlyDictionary<long, long> partyLineJunction,
        IReadOnlyDictionary<long, int> meshCoreIdByJunction,
        IReadOnlyDictionary<long, string> coreNameByJunction,
        Func<long, uint> wireId)
    {
        Dictionary<long, List<long>> partyLinesByRole = rolePartyLines
            .GroupBy(x => x.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.Select(x => x.PartyLineModelId).ToList());

        List<WebRole> result = new();
        // Roles are ordered by Id, and party lines below by value, so the same data always gives
        // the same wire message.
        foreach (WebPanelRoleModel role in roles.OrderBy(r => r.Id))
        {
            long? junctionId = role.QuameniaInstanceAudioNetworkConfigurationModelId;
            string name = junctionId.HasValue && coreNameByJunction.TryGetValue(junctionId.Value, out string coreName)
                ? $"{role.Name} ({coreName})"
                : role.Name;

            WebRole wire = new()
            {
                RoleId = wireId(role.Id),
                Name = name,
                AllPartyLines = false
            };

            IEnumerable<long> partyLines = partyLinesByRole.TryGetValue(role.Id, out List<long> stored)
                ? stored
                : Enumerable.Empty<long>();

            foreach (long partyLineId in partyLines.Distinct().OrderBy(x => x))
            {
                // A role with no junction keeps every party line. A party line with no recorded
                // owner passes this check, but ToScopedPartyLine then drops it because it has no
                // junction to map.
                if (junctionId.HasValue && partyLineJunction.TryGetValue(partyLineId, out long owner) && owner != junctionId.Value) continue;

                // Null here means the party line's junction is not a core of this mesh, so it
                // cannot be addressed and is skipped.
                ScopedPartyLine scoped = ToScopedPartyLine(partyLineId, partyLineJunction, meshCoreIdByJunction, wireId);
                if (scoped != null) wire.ScopedPartyLines.Add(scoped);
            }

            result.Add(wire);
        }

        return result;
    }

    /// <summary>
    /// The stored party-line scope of every role, widened for roles that carry keys: with a key layout the key
    /// targets are the role's destinations, and the scope (and the channel subscription it becomes) is exactly
    /// their union. A role with no keys keeps its stored scope, possibly empty.
    /// </summary>
    public static List<WebPanelRolePartyLineModel> EffectiveRolePartyLines(
        IEnumerable<WebPanelRolePartyLineModel> stored,
        IEnumerable<WebPanelRoleKeyModel> keys,
        ISet<long> rolesWithKeys)
    {
        // For a role with keys, the stored rows are discarded, not merged. For example, stored
        // {1,2} with key targets on 2 and 3 gives exactly {2,3}. The grouping on (role, party
        // line) removes pairs repeated across keys or stored rows.
        return stored.Where(x => !rolesWithKeys.Contains(x.WebPanelRoleId))
            .Concat(keys.Where(k => rolesWithKeys.Contains(k.WebPanelRoleId))
                .SelectMany(k => k.Targets
                    .Where(t => t.Kind == WebPanelKeyTargetKind.PartyLine && t.PartyLineModelId.HasValue)
                    .Select(t => new WebPanelRolePartyLineModel { WebPanelRoleId = k.WebPanelRoleId, PartyLineModelId = t.PartyLineModelId.Value })))
            .GroupBy(x => (x.WebPanelRoleId, x.PartyLineModelId))
            .Select(g => g.First())
            .ToList();
    }

    /// <summary>
    /// Attaches each intramesh role's key layout, matched by wire identifier. A role with no pages is left
    /// without a layout. Keys are taken in page, position and identifier order; a key whose page is not one of
    /// the role's pages is dropped.
    /// </summary>
    public static void AttachKeys(
        IEnumerable<WebRole> protoRoles,
        IEnumerable<WebPanelRoleModel> roles,
        IEnumerable<WebPanelRolePageModel> pages,
        IEnumerable<WebPanelRoleKeyModel> keys,
        bool intramesh,
        IReadOnlyDictionary<long, long> partyLineJunction,
        IReadOnlyDictionary<long, int> meshCoreIdByJunction,
        Func<long, uint> wireId)
    {
        // ToDictionary throws if two roles share a wire identifier, so wireId must not collide
        // within one call.
        Dictionary<uint, WebRole> byWireId = protoRoles.ToDictionary(r => r.RoleId);
        Dictionary<long, List<WebPanelRolePageModel>> pagesByRole = pages
            .GroupBy(p => p.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.OrderBy(p => p.Position).ToList());
        Dictionary<long, List<WebPanelRoleKeyModel>> keysByRole = keys
            .GroupBy(k => k.WebPanelRoleId)
            .ToDictionary(g => g.Key, g => g.ToList());

        foreach (WebPanelRoleModel role in roles)
        {
            if (!byWireId.TryGetValue(wireId(role.Id), out WebRole wire)) continue;
            // A role missing from protoRoles, or one with no pages, keeps HasKeys false and gets
            // no pages or keys.
            if (!pagesByRole.TryGetValue(role.Id, out List<WebPanelRolePageModel> rolePages) || rolePages.Count == 0) continue;

            wire.HasKeys = true;
            for (int i = 0; i < rolePages.Count; i++)
            {
                wire.Pages.Add(new WebRolePage
                {
                    PageId = wireId(rolePages[i].Id),
                    Name = rolePages[i].Name,
                    Position = (uint)i
                });
            }

            // Pages go on the wire by their index, not their stored Position. For example, stored
            // positions 10, 20 and 40 become 0, 1 and 2, and keys are sorted by this same index.
            Dictionary<long, int> pageIndex = rolePages.Select((p, i) => (p.Id, i)).ToDictionary(x => x.Id, x => x.i);
            List<WebPanelRoleKeyModel> roleKeys = keysByRole.GetValueOrDefault(role.Id) ?? new List<WebPanelRoleKeyModel>();
            // Keys on an unknown page sort last with int.MaxValue and are then skipped by the next
            // check. Position and Id break ties so the order is fixed.
            foreach (WebPanelRoleKeyModel key in roleKeys
                .OrderBy(k => pageIndex.GetValueOrDefault(k.WebPanelRolePageId, int.MaxValue))
                .ThenBy(k => k.Position)
                .ThenBy(k => k.Id))
            {
                if (!pageIndex.ContainsKey(key.WebPanelRolePageId)) continue;

                WebRoleKey wireKey = new()
                {
                    KeyId = wireId(key.Id),
                    Label = key.Label,
                    PageId = wireId(key.WebPanelRolePageId),
                    Position = (uint)Math.Max(0, key.Position),
                    AllowCallSignal = key.AllowCallSignal,
                    Priority = (int)key.Priority + 1
                };
                wireKey.Tags.AddRange(WebPanelKeyTags.Parse(key.Tags));

                foreach (WebPanelRoleKeyTargetModel target in key.Targets.OrderBy(t => t.Id))
                {
                    WebKeyTarget wireTarget = ToWireTarget(target, intramesh, partyLineJunction, meshCoreIdByJunction, wireId);
                    // Targets that no longer resolve are skipped, and the key is still sent with
                    // whatever targets remain, possibly none.
                    if (wireTarget == null) continue;

                    // Every direction other than Talk is sent as a listen target.
                    if (target.Direction == WebPanelKeyDirection.Talk) wireKey.TalkTargets.Add(wireTarget);
                    else wireKey.ListenTargets.Add(wireTarget);
                }

                wire.Keys.Add(wireKey);
            }
        }
    }

    /// <summary>
    /// One key target in wire form. A party-line target names its wire identifier, scoped to its core inside an
    /// intramesh; a member target the member's user identifier and display name; an entity target the
    /// object's kind, session, channel index, core identifier and label. Null when the target no longer
    /// resolves - its party line is not bridged into this instance, its member or entity is missing, or its
    /// kind cannot be mapped - so a stale one is dropped rather than sent half-built. Outside an intramesh, or
    /// when its junction is not in the mesh, an entity keeps core identifier zero.
    /// </summary>
    private static WebKeyTarget ToWireTarget(
        WebPanelRoleKeyTargetModel target,
        bool intramesh,
        IReadOnlyDictionary<long, long> partyLineJunction,
        IReadOnlyDictionary<long, int> meshCoreIdByJunction,
        Func<long, uint> wireId)
    {
        switch (target.Kind)
        {
            case WebPanelKeyTargetKind.PartyLine:
                if (!target.PartyLineModelId.HasValue) return null;
                long partyLineId = target.PartyLineModelId.Value;

                // Outside an intramesh the plain wire id is sent without checking that the party
                // line is bridged, because there is no core to scope it to.
                if (!intramesh) return new WebKeyTarget { PartyLineId = wireId(partyLineId), Label = target.PartyLine?.Label ?? string.Empty };

                // Inside an intramesh the target must map party line to junction to mesh core. A
                // break in either step drops it.
                if (!partyLineJunction.TryGetValue(partyLineId, out long junctionId)
                    || !meshCoreIdByJunction.TryGetValue(junctionId, out int coreId)) return null;

                return new WebKeyTarget
                {
                    ScopedPartyLine = new ScopedPartyLine { CoreId = coreId, PartyLineId = wireId(partyLineId) },
                    Label = target.PartyLine?.Label ?? string.Empty
                };

            case WebPanelKeyTargetKind.Member:
                WebPanelUserModel member = target.WebPanelUser;
                if (member == null) return null;

                return new WebKeyTarget
                {
                    WebUserId = member.UserId, Label = member.DisplayName,
                };

            case WebPanelKeyTargetKind.Entity:
                AudioEntityModel entity = target.AudioEntity;
                if (entity == null) return null;

                if (!Utilities.TryEntityTypeToProtoEntityType(entity.EntityType, out EntityType type)) return null;
                // Core id 0 is used both outside an intramesh and for an entity whose junction is
                // not in the mesh.
                int entityCoreId = intramesh && meshCoreIdByJunction.TryGetValue(entity.QuameniaInstanceAudioNetworkConfigurationModelId, out int c) ? c : 0;

                return new WebKeyTarget
                {
                    Channel = new AudioChannel { EntityType = type, SessionId = entity.SessionId, ChannelIndex = (int)entity.ChannelIndex, CoreId = entityCoreId, Label = entity.Label },
                    Label = entity.Label
                };

            default:
                return null;
        }
    }

    /// <summary>
    /// The role a visiting panel user speaks through on this core: the role of a membership flagged as default
    /// and not forced. Roles tied to a junction win over the others; otherwise the first such membership wins.
    /// </summary>
    public static long? DefaultRole(IEnumerable<WebPanelUserRoleModel> membershipsOnThisCore, IReadOnlyDictionary<long, WebPanelRoleModel> rolesById)
    {
        // The ContainsKey filter is what makes the rolesById indexer below safe from
        // KeyNotFoundException. Memberships naming an unknown role are ignored.
        List<WebPanelUserRoleModel> candidates = membershipsOnThisCore
            .Where(m => m.IsDefault && !m.IsForced && rolesById.ContainsKey(m.WebPanelRoleId))
            .ToList();

        // "First" follows the order of membershipsOnThisCore, so the caller's ordering decides
        // between several junction-tied defaults.
        WebPanelUserRoleModel chosen = candidates.FirstOrDefault(m => rolesById[m.WebPanelRoleId].QuameniaInstanceAudioNetworkConfigurationModelId.HasValue)
            ?? candidates.FirstOrDefault();

        return chosen?.WebPanelRoleId;
    }

    /// <summary>
    /// The role a visiting panel user is forced onto on this core: the role of a membership flagged as forced.
    /// Roles tied to a junction win over the others; otherwise the first such membership wins.
    /// Null when no membership is flagged forced.
    /// </summary>
    public static long? ForcedRole(IEnumerable<WebPanelUserRoleModel> membershipsOnThisCore, IReadOnlyDictionary<long, WebPanelRoleModel> rolesById)
    {
        // Forced does not require IsDefault, while DefaultRole excludes forced memberships, so one
        // membership never feeds both.
        List<WebPanelUserRoleModel> candidates = membershipsOnThisCore
            .Where(m => m.IsForced && rolesById.ContainsKey(m.WebPanelRoleId))
            .ToList();

        // As in DefaultRole, the indexer is safe because of the ContainsKey filter, and ties
        // follow input order.
        WebPanelUserRoleModel chosen = candidates.FirstOrDefault(m => rolesById[m.WebPanelRoleId].QuameniaInstanceAudioNetworkConfigurationModelId.HasValue)
            ?? candidates.FirstOrDefault();

        return chosen?.WebPanelRoleId;
    }

    private static ScopedPartyLine ToScopedPartyLine(long partyLineId, IReadOnlyDictionary<long, long> partyLineJunction, IReadOnlyDictionary<long, int> meshCoreIdByJunction, Func<long, uint> wireId)
    {
        // Null when the party line has no owning junction or that junction is not a mesh core.
        // Callers drop the party line in that case.
        if (!partyLineJunction.TryGetValue(partyLineId, out long junctionId) || !meshCoreIdByJunction.TryGetValue(junctionId, out int coreId)) return null;

        return new ScopedPartyLine { CoreId = coreId, PartyLineId = wireId(partyLineId) };
    }
}
