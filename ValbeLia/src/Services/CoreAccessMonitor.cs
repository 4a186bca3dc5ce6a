/*
 * Tracks, per instance id, whether a core currently refuses this Admin. A reported connection
 * failure triggers a probe, at most once per ProbeInterval per instance. Describe combines the
 * probe's auth status with this Admin's identity into a CoreAccessDenial, or null if access is not
 * denied, and the result is stored in or cleared from _denied. ReportConnected and Forget clear
 * both maps. Concurrent dictionaries let callers on different threads share this state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;
using CoreProbe = ValbeLia.Security.CoreProbe;

namespace ValbeLia.Services;

public sealed class CoreAccessMonitor
{
    /// <summary>
    /// This is the minimum gap between probes of one instance.
    /// </summary>
    public static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(30);

    private readonly AdminIdentityService adminIdentity;
    private readonly ILogger<CoreAccessMonitor> logger;
    /// <summary>
    /// Holds the current denial per instance; a missing entry means the instance is not known to
    /// deny access.
    /// </summary>
    private readonly ConcurrentDictionary<long, CoreAccessDenial> _denied = new();
    /// <summary>
    /// Holds the time of the last probe per instance, used only to throttle ReportFailureAsync.
    /// </summary>
    private readonly ConcurrentDictionary<long, DateTimeOffset> _lastProbe = new();

    public CoreAccessMonitor(AdminIdentityService adminIdentity, ILogger<CoreAccessMonitor> logger)
    {
        this.adminIdentity = adminIdentity;
        this.logger = logger;
    }

    public CoreAccessDenial Get(long instanceId)
        => _denied.TryGetValue(instanceId, out var denied) ? denied : null;

    /// <summary>
    /// Returns the live dictionary itself, not a copy, so callers see later updates.
    /// </summary>
    public IReadOnlyDictionary<long, CoreAccessDenial> GetAll() => _denied;

    public void ReportConnected(long instanceId)
    {
        // Dropping the timestamp lets the next failure probe at once instead of waiting out the
        // interval.
        _lastProbe.TryRemove(instanceId, out _);

        if (_denied.TryRemove(instanceId, out _))
            logger.LogInformation("Instance {Id} accepts this Admin again", instanceId);
    }

    public void Forget(long instanceId)
    {
        _lastProbe.TryRemove(instanceId, out _);
        _denied.TryRemove(instanceId, out _);
    }

    public async Task ReportFailureAsync(long instanceId, string grpcUri, string caPem, bool credentialsRefused, CancellationToken cancellationToken)
    {
        var now = DateTimeOffset.UtcNow;
        // For example, with a probe at t=0s, a failure at t=20s returns without probing (20s <
        // 30s), while a failure at t=31s probes again.
        if (_lastProbe.TryGetValue(instanceId, out var last) && now - last < ProbeInterval)
            return;

        // The timestamp is set before awaiting, so overlapping failures skip probing; it stays set
        // even if the probe throws.
        _lastProbe[instanceId] = now;

        var probe = await CoreProbe.ProbeAsync(grpcUri, caPem, null, CoreProbe.DefaultTimeout, cancellationToken);
        if (probe.Status == null)
        {
            // With no status there is nothing to judge, so an existing denial is kept only while
            // credentials are being refused.
            if (!credentialsRefused)
                _denied.TryRemove(instanceId, out _);

            return;
        }

        var identity = await adminIdentity.GetAsync(cancellationToken);
        // The first detection time is carried over, so Since marks when the refusal began, not the
        // latest probe.
        var since = _denied.TryGetValue(instanceId, out var previous) ? previous.Since : now;
        var described = Describe(probe, identity, credentialsRefused, since);
        if (described == null)
        {
            _denied.TryRemove(instanceId, out _);
            return;
        }

        _denied[instanceId] = described;
        // The warning is logged only on first detection, not on each refreshed probe.
        if (previous == null)
            logger.LogWarning("Instance {Id} refuses this Admin; the core names {Controller} as its controller",
                instanceId, described.Controller == null ? "no Admin" : string.IsNullOrEmpty(described.Controller.AdminName) ? described.Controller.AdminId : described.Controller.AdminName);
    }

    public static CoreAccessDenial Describe(CoreProbe.Result probe, AdminIdentitySnapshot identity, bool credentialsRefused, DateTimeOffset since)
    {
        var status = probe.Status;
        if (status == null)
            return null;

        var controller = Controller(status, identity);
        var mode = (GrpcAuthMode)status.Mode;
        // Access counts as denied if credentials were refused, authentication is required, or
        // another administrator controls the core; a core with no controller does not deny by
        // itself.
        var denied = credentialsRefused || mode == GrpcAuthMode.Required || (controller != null && !controller.IsThisAdmin);
        if (!denied)
            return null;

        return new CoreAccessDenial(since, credentialsRefused, probe.Tls, probe.Verified, mode, controller, TrustedCas(status, identity));
    }

    public static CoreControllerDto Controller(Protos.AuthStatus status, AdminIdentitySnapshot identity)
    {
        // A controller that is missing or has an empty AdminId counts as no controller.
        if (string.IsNullOrEmpty(status.Controller?.AdminId))
            return null;

        var controller = status.Controller.ToDto();
        controller.IsThisAdmin = controller.AdminId == identity.Id;
        return controller;
    }

    /// <summary>
    /// A CA is marked as owned when its SHA-256 exactly matches, by case-sensitive ordinal
    /// comparison, one of this Admin's CA fingerprints.
    /// </summary>
    public static List<TrustedCaDto> TrustedCas(Protos.AuthStatus status, AdminIdentitySnapshot identity)
        => status.TrustedCas.Select(ca => new TrustedCaDto
        {
            Subject = ca.Subject,
            Sha256 = ca.Sha256,
            OwnedByThisAdmin = identity.CaFingerprints.Contains(ca.Sha256, StringComparer.Ordinal)
        }).ToList();
}
