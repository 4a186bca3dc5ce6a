/*
 * Turns per-instance mesh readings and optional logical core specs into one status object for
 * display. Build first indexes readings by Raft server id, picks the replicated state with the
 * highest applied index and one failover snapshot, and collects redundancy roles and core names.
 * These feed one status row per reading, failover groups sorted by core, and one entry per logical
 * core. Export and import lists come from ToDto and Imports, and Kind maps entity types so that a
 * type that fails to map becomes Unknown instead of an exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services
{
    /// <summary>
    /// Bekannter Entitaetstyp eines Proto-Werts fuer die Admin-Anzeige; im Zweifel
    /// <see cref="Models.Enums.EntityType.Unknown"/>(kein Wurf aus der Zusage in den Endpunkt).
    /// </summary>
    public static class MeshStatusBuilder
    {
        /// <summary>
        /// Any exception from the conversion is swallowed here, so a single odd entity type can't
        /// fail a whole status build.
        /// </summary>
        public static Models.Enums.EntityType Kind(EntityType type)
        {
            try { return Utilities.ProtoEntityTypeToEntityType(type); }
            catch { return Models.Enums.EntityType.Unknown; }
        }

        /// <summary>
        /// Protobuf-Zusage → Anzeige-DTO.
        /// </summary>
        public static MeshExportDto ToDto(MeshExport export) => new()
        {
            EntityType = Kind(export.EntityType),
            SessionId = export.SessionId,
            ChannelCount = export.ChannelCount,
            Name = export.Name,
            LineUuid = string.IsNullOrWhiteSpace(export.LineUuid) ? null : export.LineUuid,
        };

        /// <summary>
        /// MeshState (Raft-Uebernahme-Register) → Import-DTOs, Herkunft per Kern
        /// aufgeloest. „Exports der anderen Kerne" der Zielansicht.
        /// </summary>
        public static List<MeshImportDto> Imports(
            MeshCoreState? section,
            MeshState? state,
            IReadOnlyDictionary<int, string> coreNames)
        {
            // With no core section the query yields null, and the return below turns that into an
            // empty list. The display name is looked up in the owner core's own export list by
            // matching entity type and session id, and stays null if the owner core or a matching
            // export is absent.
            var imports = section?.Imports.Select(i => new MeshImportDto
            {
                OwnerCoreId = i.OwnerCoreId,
                OwnerCoreName = coreNames.TryGetValue(i.OwnerCoreId, out var on) ? on : null,
                EntityType = Kind(i.EntityType),
                SessionId = i.SessionId,
                Name = state != null && state.Cores.TryGetValue(i.OwnerCoreId, out var export)
                    ? export.Exports.FirstOrDefault(e => e.EntityType == i.EntityType && e.SessionId == i.SessionId)?.Name
                    : null,
            }).ToList();
            return imports ?? new List<MeshImportDto>();
        }

        /// <summary>
        /// Readings aller Instanzen → Mesh-Cores-Tabelle, Failover-Gruppen,
        /// Exports/Imports aus dem Raft-MeshState. Von den gelieferten MeshStates
        /// zaehlt der mit dem hoechsten <c>AppliedIndex</c>.
        /// </summary>
        public static MeshStatusDto Build(IReadOnlyList<MeshCoreReading> readings)
            => Build(readings, null);

        /// <summary>
        /// Wie <see cref="Build(IReadOnlyList{MeshCoreReading})"/>, plus logische
        /// Kerne: je Spec die aktive Instanz sowie Exports, Imports und nicht
        /// exportierte Freigaben des beantwortenden Kerns.
        /// </summary>
        public static MeshStatusDto Build(IReadOnlyList<MeshCoreReading> readings, IReadOnlyList<MeshLogicalCoreSpec>? logical)
        {
            // Only readings with a positive Raft id are indexed. If several readings report the
            // same Raft id, the first one in the list supplies the instance id.
            var instanceByRaftId = readings
                .Where(r => r.Node is { RaftServerId: > 0 })
                .GroupBy(r => r.Node!.RaftServerId)
                .ToDictionary(g => g.Key, g => g.First().InstanceId);
            // Maps a Raft id from a failover group to an instance id, or null for ids of zero or
            // below and for ids no reading reported.
            long? ServingInstance(int raftId)
                => raftId > 0 && instanceByRaftId.TryGetValue(raftId, out var iid) ? iid : null;

            // MaxBy returns null when no reading carries a state, so every later lookup must check
            // state for null.
            var state = readings.Select(r => r.MeshState?.State).Where(s => s != null)
                .MaxBy(s => s!.AppliedIndex);
            // A snapshot that actually lists groups wins; otherwise any non-null snapshot is used,
            // and failover stays null if none exists.
            var failover = readings.Select(r => r.Failover).FirstOrDefault(f => f != null && f.Groups.Count > 0)
                           ?? readings.Select(r => r.Failover).FirstOrDefault(f => f != null);
            // Instanz → Redundanz-Cluster aus den logischen Kernen (fuer die Badges
            // "in Redundanz <Gruppe>" an den Mesh-Core-Karten).
            var redundancyOf = new Dictionary<long, (long Cluster, string Role)>();
            // Only specs in a redundancy cluster contribute. If one instance appears in several
            // specs, the last spec seen sets its cluster and role.
            foreach (var spec in logical ?? Array.Empty<MeshLogicalCoreSpec>())
            {
                if (spec.RedundancyClusterId is not { } cid) continue;
                foreach (var (rid, role) in spec.Instances)
                    redundancyOf[rid] = (cid, role);
            }
            // Kernnamen je RaftServerId (Foerderbaender der anderen Kerne benennen).
            var coreNames = new Dictionary<int, string>();
            // Logical core names are written first and may overwrite each other. The loop below
            // only adds names for Raft ids still missing, so a spec name always wins over an
            // instance name.
            foreach (var spec in logical ?? Array.Empty<MeshLogicalCoreSpec>())
            {
                var primary = readings.FirstOrDefault(r => r.InstanceId == spec.PrimaryInstanceId);
                if (primary?.Node is { RaftServerId: > 0 } pn)
                    coreNames[pn.RaftServerId] = spec.Name;
            }
            foreach (var r in readings)
            {
                if (r.Node is { RaftServerId: > 0 } n) coreNames.TryAdd(n.RaftServerId, r.Name);
            }

            var cores = readings.Select(r =>
            {
                var node = r.Node;
                var raftId = node?.RaftServerId ?? 0;
                // The core whose state is shown is picked in order: failover core id, then
                // mesh-state core id, then the node's Raft id. For example, failover core 0,
                // mesh-state core 3 and Raft id 5 give 3.
                var failoverCore = r.Failover?.CoreId > 0 ? r.Failover.CoreId : r.MeshState?.CoreId > 0 ? r.MeshState.CoreId : raftId;
                // A core id of 0 or a missing shared state leaves coreState null, which makes the
                // counts 0, the lists empty and AudioEncrypted null.
                var coreState = state != null && failoverCore > 0 && state.Cores.TryGetValue(failoverCore, out var cs) ? cs : null;
                return new MeshCoreStatusDto
                {
                    InstanceId = r.InstanceId,
                    Name = r.Name,
                    Online = r.Online,
                    Supported = r.Supported,
                    Error = r.Error,
                    NodeState = node?.State ?? IntermeshNodeState.Unknown,
                    NodeError = string.IsNullOrWhiteSpace(node?.Error) ? null : node!.Error,
                    RaftServerId = raftId,
                    IsLeader = node?.Leader ?? false,
                    LeaderDeviceName = string.IsNullOrWhiteSpace(node?.LeaderDeviceName) ? null : node!.LeaderDeviceName,
                    Term = node?.Term ?? 0,
                    Members = node?.Members ?? 0,
                    ConnectedMembers = node?.ConnectedMembers ?? 0,
                    PendingDevices = node?.PendingDevices ?? 0,
                    Role = string.IsNullOrWhiteSpace(r.Failover?.Role) ? null : r.Failover!.Role,
                    ServedCoreId = r.Failover?.CoreId ?? failoverCore,
                    VirtualIpHere = string.IsNullOrWhiteSpace(r.Failover?.VirtualIpHere) ? null : r.Failover!.VirtualIpHere,
                    RedundancyClusterId = redundancyOf.TryGetValue(r.InstanceId, out var rc) ? rc.Cluster : null,
                    RedundancyRole = redundancyOf.TryGetValue(r.InstanceId, out var rr) ? rr.Role : null,
                    Exports = coreState?.Exports.Count ?? 0,
                    Imports = coreState?.Imports.Count ?? 0,
                    AudioEncrypted = coreState == null ? null : coreState.AudioEncryption == MeshAudioEncryption.Mlkem,
                    ExportList = coreState?.Exports.Select(ToDto).ToList() ?? new List<MeshExportDto>(),
                    ImportList = Imports(coreState, state, coreNames),
                    ItemsInConfiguration = r.ItemsInConfiguration,
                };
            }).ToList();
            // Group members are kept both as Raft ids and as instance ids resolved through the
            // readings, and a Raft id no reading reported resolves to null.
            var groups = (failover?.Groups.Select(g => new FailoverGroupDto
            {
                CoreId = g.Group.CoreId,
                PrimaryRaftId = g.Group.PrimaryInstanceId,
                StandbyRaftId = g.Group.StandbyInstanceId,
                ActiveRaftId = g.ActiveInstanceId,
                PrimaryInstanceId = ServingInstance(g.Group.PrimaryInstanceId),
                StandbyInstanceId = ServingInstance(g.Group.StandbyInstanceId),
                ActiveInstanceId = ServingInstance(g.ActiveInstanceId),
                HoldMs = g.Group.HoldMs,
                VirtualIp = string.IsNullOrWhiteSpace(g.Group.VirtualIp) ? null : g.Group.VirtualIp,
                Epoch = g.Epoch,
                ConfigurationRevision = g.ConfigurationRevision,
                StandbyReady = g.Standby?.Ready,
                StandbyReason = string.IsNullOrWhiteSpace(g.Standby?.Reason) ? null : g.Standby.Reason,
                WitnessRaftId = g.Group.WitnessInstanceId,
                WitnessInstanceId = ServingInstance(g.Group.WitnessInstanceId),
            }) ?? Enumerable.Empty<FailoverGroupDto>()).OrderBy(g => g.CoreId).ToList();
            // Logische Kerne: je Spec die aktive Instanz (aus der Failover-Gruppe,
            // sonst die primaere). Der beantwortende Kern traegt die
            // Exports/Imports/Freigaben.
            var logicalCores = new List<MeshLogicalCoreDto>();
            foreach (var spec in logical ?? Array.Empty<MeshLogicalCoreSpec>())
            {
                // Instances with no matching reading are dropped, so this list may be shorter than
                // the spec's instance list.
                var shardReadings = spec.Instances.Select(i => readings.FirstOrDefault(r => r.InstanceId == i.Id)).Where(r => r != null).ToList();
                var serving = shardReadings.FirstOrDefault(r => r!.InstanceId == spec.PrimaryInstanceId);
                int coreId;
                long? activeInstance;
                {
                    // The core id comes from the primary's Raft id when the primary reported a
                    // positive one. Otherwise it is the first positive failover core id among the
                    // shard's readings, or 0 if none has one.
                    coreId = serving?.Node is { RaftServerId: > 0 } sn ? sn.RaftServerId : shardReadings.Select(r => r!.Failover?.CoreId ?? 0).FirstOrDefault(id => id > 0);
                    // Redundante Kerne: aktive Instanz laut Failover-Gruppe; ohne
                    // Gruppe die primaere Instanz, bei Redundanz nur wenn sie online ist.
                    var group = groups.FirstOrDefault(g => coreId > 0 && g.CoreId == coreId);
                    // A matching group with a non-null active instance decides. Otherwise a
                    // clustered core with an offline or missing primary gets no active instance,
                    // and any other case uses the primary. For example, a clustered spec whose
                    // primary reads offline and has no group gives null, while an unclustered one
                    // gives the primary id.
                    activeInstance = group?.ActiveInstanceId ?? (spec.RedundancyClusterId is not null && serving?.Online != true ? null : (long?)spec.PrimaryInstanceId);
                }
                // Exports/Imports = die Liste des Kerns, der gerade spielt.
                var coreState = state != null && coreId > 0 && state.Cores.TryGetValue(coreId, out var cs) ? cs : null;
                // Materialised once because the not-exported filter below compares the shared
                // items against this same list.
                var exports = coreState?.Exports.Select(ToDto).ToList() ?? new List<MeshExportDto>();
                // Instance names fall back to "#" plus the id when no reading exists, and exactly
                // those instances whose id equals the active instance are marked active.
                logicalCores.Add(new MeshLogicalCoreDto
                {
                    CoreId = coreId,
                    Name = spec.Name,
                    JunctionId = spec.JunctionId,
                    PrimaryInstanceId = spec.PrimaryInstanceId,
                    ActiveInstanceId = activeInstance,
                    RedundancyClusterId = spec.RedundancyClusterId,
                    RedundancyClusterName = spec.RedundancyClusterName,
                    IntrameshClusterId = spec.IntrameshClusterId,
                    Instances = spec.Instances
                        .Select(i => new MeshLogicalCoreInstanceDto
                            { InstanceId = i.Id, Name = readings.FirstOrDefault(r => r.InstanceId == i.Id)?.Name ?? $"#{i.Id}", Role = i.Name, Online = readings.FirstOrDefault(r => r.InstanceId == i.Id)?.Online ?? false, Active = activeInstance == i.Id })
                        .ToList(),
                    ExportList = exports,
                    ImportList = Imports(coreState, state, coreNames),
                    NotExported = coreState == null ? new List<MeshSharedItemDto>()
                        : spec.Shared.Where(item => !exports.Any(e => e.EntityType == item.EntityType && e.SessionId == item.SessionId)).ToList(),
                });
            }
            // The overall member count is the largest single core's count, and 0 when there are no
            // readings.
            return new MeshStatusDto
            {
                Cores = cores,
                Groups = groups,
                // In der Mesh-Core-Karte laufen die Mitglieder der Instanzen
                // zusammen (Intramesh: volle Mitgliedslist auf jeder Instanz) - eine
                // Knoten-Aggregation (n/n) wuerde dagegen alle Geraete doppelt zaehlen.
                Members = cores.Select(c => c.Members).DefaultIfEmpty(0).Max(),
                LogicalCores = logicalCores,
            };
        }
    }
}
