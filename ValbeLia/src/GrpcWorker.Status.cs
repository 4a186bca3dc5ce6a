/*
 * Derives client-facing views of the Ather instances from state held by the instance manager, the
 * core access monitor and the capability registry. One method folds per-instance PTP states into
 * the shared global PTP model. Another passes failed connections to the access monitor without
 * letting probe errors reach the caller. A third joins several per-instance lookups by instance
 * key into one status record per instance.
 */
using System;
using System.Net.WebSockets;
using Google.Protobuf;
using Grpc.Net.Client;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.ChannelModels;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services;
using Serilog;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Versioning;
using Microsoft.AspNetCore.Http;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.Compatibility;
using Grpc.Net.Client.Web;
using System.Text.Json.Serialization;
using Grpc.Core;

namespace ValbeLia
{
    public partial class GrpcWorker : IHostedService, IDisposable
    {
        /// <summary>
        /// Minimum time between two inventory refreshes of the same Ather instance.
        /// </summary>
        private static readonly TimeSpan InventoryRefreshCooldown = TimeSpan.FromMinutes(15);

        private static readonly TimeSpan CoreRestartTolerance = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Folds every instance's PTP state into the single global <see cref="PtpModel"/>.
        ///
        /// Free running instances are left out. The global state is synced only while
        /// every remaining instance is synced, and names a master only when the synced
        /// instances all report the same one.
        /// </summary>
        private void RefreshGlobalPtpModel()
        {
            // Free-running instances are dropped before both the synced check and the master vote,
            // so a free-running instance can neither unsync the global state nor add a master.
            List<PtpState> instances = _atherInstanceManager
                .GetAllPtpStates()
                .Values
                .Where(state => !state.FreeRunning)
                .ToList();

            // TrueForAll returns true on an empty list, so with no instances, or only free-running
            // ones, the global state reads as synced.
            _ptpModel.Synced = instances.TrueForAll(state => state.Synced);

            // Only synced instances vote, and Distinct collapses repeats: masters A, A, B give two
            // entries, so no master is named.
            List<string> reportedMasters = instances
                .Where(state => state.Synced)
                .Select(state => state.Master)
                .Distinct()
                .ToList();

            // Zero entries, meaning no synced instance, also leaves the master null.
            _ptpModel.PtpMaster = reportedMasters.Count == 1 ? reportedMasters[0] : null;
        }

        /// <summary>
        /// Reports a failed connection to an Ather instance to the core access monitor,
        /// which probes the instance for who controls it.
        /// </summary>
        private async Task ObserveAccessAsync(AtherInstanceModel instance, bool credentialsRefused, CancellationToken cancellationToken)
        {
            // When the token is not cancelled, any failure is logged at debug level and swallowed.
            // Once it is cancelled, an OperationCanceledException is swallowed silently, and any
            // other exception propagates to the caller.
            try
            {
                await _coreAccess.ReportFailureAsync(
                    instance.Id!.Value,
                    instance.GrpcUri,
                    instance.TlsCaCertificatePem,
                    credentialsRefused,
                    cancellationToken);
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                _logger.LogDebug(ex, "Could not probe instance {InstanceId} for who controls it", instance.Id);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Builds the client-facing status payload: one entry per Ather instance, with its
        /// connection state, core version, uptime, PTP state, transport security,
        /// capabilities, host environment and access denial.
        /// </summary>
        private List<AtherInstanceStatusDto> BuildStatusPayload()
        {
            // Each lookup is fetched once before the loop and then read by instance key. A key
            // missing from a lookup yields null for that part of the entry rather than an error.
            var denials = _coreAccess.GetAll();
            var assessments = _atherInstanceManager.GetAllAssessments();
            var startTimes = _atherInstanceManager.GetAllStartTimes();
            var ptpStates = _atherInstanceManager.GetAllPtpStates();
            var capabilities = _coreCapabilities.GetAll();
            var hostEnvironments = _atherInstanceManager.GetAllHostEnvironments();

            return _atherInstanceManager.GetStatuses()
                .Select(status =>
                {
                    // When no assessment exists, assessment stays null, so coreVersion is null.
                    assessments.TryGetValue(status.Key, out var assessment);
                    CoreVersionStatusDto? coreVersion = assessment != null
                        ? new CoreVersionStatusDto(
                            assessment.Compatibility.ToString(),
                            assessment.Drift.ToString(),
                            assessment.ExpectedCoreVersion,
                            assessment.ReportedCoreVersion,
                            assessment.Reason)
                        : null;

                    long? uptimeSeconds = null;
                    if (startTimes.TryGetValue(status.Key, out var startTime))
                    {
                        // Math.Max clamps a start time that lies in the future to zero uptime, for
                        // example -10 seconds becomes 0. The cast truncates, so 90.7 seconds
                        // becomes 90.
                        uptimeSeconds = (long)Math.Max(0d, (DateTime.UtcNow - startTime).TotalSeconds);
                    }

                    PtpStatusDto? ptpStatus = null;
                    // The PTP part is null when the instance has no PTP state.
                    if (ptpStates.TryGetValue(status.Key, out var ptpState))
                    {
                        long? unsyncedSeconds = null;
                        // The unsynced duration is null whenever no unsynced-since time is set,
                        // and it is clamped and truncated like the uptime.
                        if (ptpState.UnsyncedSinceUtc.HasValue)
                        {
                            unsyncedSeconds = (long)Math.Max(0d, (DateTime.UtcNow - ptpState.UnsyncedSinceUtc.Value).TotalSeconds);
                        }

                        ptpStatus = new PtpStatusDto(
                            ptpState.Synced,
                            ptpState.Master,
                            unsyncedSeconds,
                            ptpState.EverSynced,
                            ptpState.FreeRunning,
                            ptpState.Fault,
                            ptpState.ObservedDomains,
                            ptpState.Detail,
                            ptpState.Domain);
                    }

                    // Without a client, the entry reports no TLS, unverified TLS and a null auth
                    // mode.
                    AudioEngineGrpcClient? client = _atherInstanceManager.GetClient(status.Key);

                    // The denial flag and the controller are reported only while the status value
                    // is false, so an instance whose status is true hides any recorded denial. The
                    // controller is also null when no denial is recorded for the instance.
                    return new AtherInstanceStatusDto(
                        status.Key,
                        status.Value,
                        _atherInstanceManager.IsOperable(status.Key),
                        coreVersion,
                        uptimeSeconds,
                        ptpStatus,
                        client?.UsesTls ?? false,
                        client?.TlsVerified ?? false,
                        (Models.Enums.GrpcAuthMode?)client?.AuthMode,
                        capabilities.TryGetValue(status.Key, out var capability) ? CoreCapabilitySummaryDto.From(capability) : null,
                        hostEnvironments.TryGetValue(status.Key, out var hostEnvironment) ? hostEnvironment : null,
                        !status.Value && denials.ContainsKey(status.Key),
                        !status.Value && denials.TryGetValue(status.Key, out var denial) ? denial.Controller : null);
                })
                .ToList();
        }
    }
}
