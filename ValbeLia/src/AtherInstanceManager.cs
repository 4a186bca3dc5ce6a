using Microsoft.Extensions.Logging;
using ValbeLia.Services;
using ValbeLia.Versioning;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace ValbeLia
{
    /// <summary>
    /// Holds per-instance state for connected engines. Client map access goes through _statusLock.
    /// The other maps are concurrent dictionaries and are read without that lock, so they can
    /// briefly disagree with the client map.
    /// </summary>
    public class AtherInstanceManager
    {
        private readonly ILogger<AtherInstanceManager> _logger;
        private readonly Dictionary<long, AudioEngineGrpcClient> _grpcClients;
        private readonly object _statusLock = new();

        // How each engine build relates to this admin's expectations. This lives here rather than
        // on the per-stream client because a client is rebuilt on every connect. It is cleared on
        // removal.
        private readonly ConcurrentDictionary<long, CoreVersionAssessment> _assessments = new();

        // A manual override of one incompatibility. It holds the two build versions the operator
        // reviewed: the engine's Core version and this admin's version. The override only applies
        // while both still match. Keyed by instance.
        private readonly ConcurrentDictionary<long, (string CoreVersion, string AdminVersion)> _overrides = new();

        // When each engine was added.
        private readonly ConcurrentDictionary<long, DateTime> _startTimes = new();

        // The host environment each instance reported. Keyed by instance.
        private readonly ConcurrentDictionary<long, HostEnvironment> _hostEnvironments = new();

        // Inventory pull history per instance, stored as (last pulled, Core start time it pulled
        // against). The start time lets a restarted Core bypass the cooldown.
        private readonly Dictionary<long, (DateTime At, DateTime? HadCoreStart)> _inventoryRefreshes = new();
        /// <summary>
        /// Guards the check-then-write in TryClaimInventoryRefresh. Two callers must not both pass
        /// the cooldown test before either records its claim.
        /// </summary>
        private readonly object _inventoryLock = new();

        /// <summary>
        /// Last-known PTP state per instance. There is no entry until the instance first reports.
        /// </summary>
        private readonly ConcurrentDictionary<long, PtpState> _ptpStates = new();

        public AtherInstanceManager(ILogger<AtherInstanceManager> logger)
        {
            _logger = logger;
            _grpcClients = new Dictionary<long, AudioEngineGrpcClient>();
        }

        /// <summary>
        /// Gets the gRPC client for a specific instance if it exists.
        /// </summary>
        public AudioEngineGrpcClient? GetClient(long instanceId)
        {
            lock (_statusLock)
            {
                return _grpcClients.TryGetValue(instanceId, out var client) ? client : null;
            }
        }

        /// <summary>
        /// Raised after a client is added. This includes the replacement that a reconnect
        /// installs under the same id, so the client for that instance may have changed.
        /// </summary>
        public event Action<long>? ClientAdded;

        /// <summary>
        /// Adds or updates a gRPC client for a specific instance.
        /// </summary>
        public void AddClient(long instanceId, AudioEngineGrpcClient client)
        {
            AudioEngineGrpcClient? replaced = null;

            lock (_statusLock)
            {
                // A reconnect lands here under the same id. The client it replaces is disposed
                // so that its transport is not left orphaned.
                if (_grpcClients.TryGetValue(instanceId, out var existing) && !ReferenceEquals(existing, client))
                {
                    replaced = existing;
                }

                _grpcClients[instanceId] = client;
            }

            // Disposal and the event run outside the lock. Dispose or a handler may be slow or
            // call back into this manager, and neither should block, or re-enter, _statusLock.
            replaced?.Dispose();
            // Raised even when the same client object is re-added, so handlers must tolerate
            // repeat notifications for an unchanged client.
            ClientAdded?.Invoke(instanceId);
        }

        /// <summary>
        /// Removes the gRPC client for a specific instance.
        /// </summary>
        public void RemoveClient(long instanceId)
        {
            AudioEngineGrpcClient? removed = null;

            lock (_statusLock)
            {
                // A missing id is a no-op. Nothing is disposed, and the other per-instance maps
                // are left for their own Remove methods.
                if (_grpcClients.Remove(instanceId, out var client))
                {
                    removed = client;
                }
            }

            removed?.Dispose();
        }

        /// <summary>
        /// Removes and disposes all gRPC clients.
        /// </summary>
        public void ClearClients()
        {
            List<AudioEngineGrpcClient> toDispose;

            lock (_statusLock)
            {
                // Snapshot the clients before clearing so they can be disposed after the lock is
                // released.
                toDispose = _grpcClients.Values.ToList();
                _grpcClients.Clear();
            }

            foreach (var client in toDispose)
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Returns a snapshot of all current client connection statuses.
        /// </summary>
        public List<KeyValuePair<long, bool>> GetStatuses()
        {
            lock (_statusLock)
            {
                // IsAlive is read under the lock. The result is a copy and can go stale as soon as
                // it is returned.
                return _grpcClients
                    .Select(c => new KeyValuePair<long, bool>(c.Key, c.Value.IsAlive))
                    .ToList();
            }
        }

        /// <summary>
        /// Checks if an instance has an active gRPC client connection.
        /// </summary>
        public bool HasClient(long instanceId)
        {
            lock (_statusLock)
            {
                return _grpcClients.ContainsKey(instanceId);
            }
        }

        /// <summary>
        /// Gets all active gRPC clients.
        /// </summary>
        public List<AudioEngineGrpcClient> GetAllClients()
        {
            lock (_statusLock)
            {
                // A copied list. Clients in it may be replaced and disposed by a later AddClient
                // or RemoveClient while the caller still holds them.
                return _grpcClients.Values.ToList();
            }
        }

        /// <summary>
        /// Records the engine's assessment. It replaces the stored value, so a later compatible
        /// assessment clears an earlier incompatible one.
        /// </summary>
        public void SetAssessment(long instanceId, CoreVersionAssessment assessment)
        {
            _assessments[instanceId] = assessment;
        }

        public CoreVersionAssessment? GetAssessment(long instanceId)
        {
            return _assessments.TryGetValue(instanceId, out var assessment) ? assessment : null;
        }

        public void RemoveAssessment(long instanceId)
        {
            _assessments.TryRemove(instanceId, out _);
        }

        public IReadOnlyDictionary<long, CoreVersionAssessment> GetAllAssessments()
        {
            // Returns the live dictionary, not a copy. Enumerating it is thread-safe but can see
            // changes made during enumeration.
            return _assessments;
        }

        /// <summary>
        /// Records when an engine instance was added. It replaces the stored value, so an
        /// instance re-added under the same id starts counting from its new start time.
        /// </summary>
        public void SetStartTime(long instanceId, DateTime startTimeUtc)
        {
            _startTimes[instanceId] = startTimeUtc;
        }

        public void RemoveStartTime(long instanceId)
        {
            _startTimes.TryRemove(instanceId, out _);
        }

        public IReadOnlyDictionary<long, DateTime> GetAllStartTimes()
        {
            return _startTimes;
        }

        public DateTime? GetStartTime(long instanceId)
        {
            return _startTimes.TryGetValue(instanceId, out var startTimeUtc) ? startTimeUtc : null;
        }

        /// Records the environment a host reported. Returns true when that changed what was
        /// known, including on the first report.
        public bool SetHostEnvironment(long instanceId, HostEnvironment environment)
        {
            // A record compares by value, so re-reporting an identical environment returns false.
            // The separate read and write are not atomic, so concurrent reports for one instance
            // could both return true.
            var changed = !_hostEnvironments.TryGetValue(instanceId, out var current) || current != environment;
            _hostEnvironments[instanceId] = environment;
            return changed;
        }

        public void RemoveHostEnvironment(long instanceId)
        {
            _hostEnvironments.TryRemove(instanceId, out _);
        }

        public IReadOnlyDictionary<long, HostEnvironment> GetAllHostEnvironments()
        {
            return _hostEnvironments;
        }

        /// <summary>
        /// Claims this instance's right to pull its engine's inventory.
        /// </summary>
        /// <remarks>
        /// The cooldown limits how often an instance may pull. A Core start time that differs by
        /// more than <paramref name="restartTolerance"/> from the one the last pull saw overrides
        /// the cooldown. If either start time is unknown, only the cooldown applies.
        /// </remarks>
        public bool TryClaimInventoryRefresh(long instanceId, DateTime? coreStartUtc, TimeSpan cooldown, TimeSpan restartTolerance)
        {
            lock (_inventoryLock)
            {
                if (_inventoryRefreshes.TryGetValue(instanceId, out var last))
                {
                    // A restart is recognised only when both start times are known. Duration()
                    // makes the test symmetric, so a start time that moved backwards also counts.
                    // With a tolerance of 2s, starts 5s apart count as a restart, and starts 1s
                    // apart do not.
                    var restarted = coreStartUtc.HasValue
                        && last.HadCoreStart.HasValue
                        && (coreStartUtc.Value - last.HadCoreStart.Value).Duration() > restartTolerance;

                    // With no previous entry the claim always succeeds. An instance's first pull
                    // is never held back.
                    if (!restarted && DateTime.UtcNow - last.At < cooldown)
                    {
                        return false;
                    }
                }

                // The claim is recorded before the pull happens. A caller whose pull fails should
                // call ReleaseInventoryRefresh, or the instance waits out the full cooldown.
                _inventoryRefreshes[instanceId] = (DateTime.UtcNow, coreStartUtc);
                return true;
            }
        }

        /// <summary>
        /// Releases this instance's claim, so the next attempt is not held back by the cooldown.
        /// </summary>
        public void ReleaseInventoryRefresh(long instanceId)
        {
            lock (_inventoryLock)
            {
                _inventoryRefreshes.Remove(instanceId);
            }
        }

        /// <summary>
        /// Records an engine's PTP discovery status. Returns true on the first report or when the
        /// sync state, master, fault or observed domains have changed. Returns false otherwise.
        /// </summary>
        public bool SetPtpStatus(long instanceId, PtpReport report)
        {
            // The read, merge and write below are not atomic. Concurrent reports for one instance
            // can lose the since-time or the change signal.
            _ptpStates.TryGetValue(instanceId, out var previous);

            // How long this engine has been without a master, across reports. The previous report
            // keeps the original time.
            DateTime? unsyncedSinceUtc = report.Synced
                ? null
                : previous?.UnsyncedSinceUtc ?? DateTime.UtcNow;

            var state = new PtpState(
                report.Synced,
                string.IsNullOrEmpty(report.Master) ? null : report.Master,
                unsyncedSinceUtc,
                report.Synced || previous?.EverSynced == true,
                report.FreeRunning,
                report.Fault,
                report.ObservedDomains,
                report.Detail,
                report.Domain
            );

            _ptpStates[instanceId] = state;

            // FreeRunning, Detail and Domain are stored but do not count as changes. A report
            // differing only in those returns false.
            return previous == null
                   || previous.Synced != state.Synced
                   || previous.Master != state.Master
                   || previous.Fault != state.Fault
                   || !previous.ObservedDomains.SequenceEqual(state.ObservedDomains);
        }

        /// <summary>
        /// Forgets an instance's PTP state. Returns true when there was one to forget.
        /// </summary>
        public bool RemovePtpStatus(long instanceId)
        {
            return _ptpStates.TryRemove(instanceId, out _);
        }

        public IReadOnlyDictionary<long, PtpState> GetAllPtpStates()
        {
            return _ptpStates;
        }

        /// <summary>
        /// The reviewed version pair recorded for this instance, or null if there is none.
        /// </summary>
        public (string CoreVersion, string AdminVersion)? GetOverride(long instanceId)
        {
            return _overrides.TryGetValue(instanceId, out var reviewed) ? reviewed : null;
        }

        /// <summary>
        /// Records approval for one instance's incompatibility: the pair of build versions the
        /// operator reviewed. A missing or empty version removes the approval.
        /// </summary>
        public void SetOverride(long instanceId, string? coreVersion, string? adminVersion)
        {
            // Either value missing clears the approval instead of storing a half pair that could
            // never match.
            if (string.IsNullOrEmpty(coreVersion) || string.IsNullOrEmpty(adminVersion))
            {
                _overrides.TryRemove(instanceId, out _);
                return;
            }

            _overrides[instanceId] = (coreVersion, adminVersion);
        }

        /// <summary>
        /// True when an override exists for this instance and both of its versions match the
        /// reported Core version and the current admin version.
        /// </summary>
        private bool HasValidOverride(long instanceId, string reportedCoreVersion)
        {
            return _overrides.TryGetValue(instanceId, out var reviewed)
                && reviewed.CoreVersion == reportedCoreVersion
                && reviewed.AdminVersion == AdminVersion.Current.ToString();
        }

        /// <summary>
        /// True when administration of this instance is permitted.
        /// </summary>
        /// <remarks>
        /// An instance with no assessment, or one that is not incompatible, is operable. An
        /// incompatible instance is operable only while a matching override exists.
        /// </remarks>
        public bool IsOperable(long instanceId)
        {
            // Compatibility is judged from the stored assessment only. An instance with no
            // assessment yet is let through.
            var assessment = GetAssessment(instanceId);

            if (assessment is null)
            {
                return true;
            }

            if (assessment.Compatibility != VersionCompatibility.Incompatible)
            {
                return true;
            }

            return HasValidOverride(instanceId, assessment.ReportedCoreVersion);
        }

        /// <summary>
        /// Gets only the clients that are allowed to be administered.
        /// </summary>
        public List<AudioEngineGrpcClient> GetOperableClients()
        {
            lock (_statusLock)
            {
                // IsOperable reads only the concurrent maps, never _statusLock, so calling it
                // while holding that lock cannot deadlock.
                return _grpcClients.Values.Where(c => IsOperable(c.QuameniaInstanceId)).ToList();
            }
        }
    }
}
