using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Networking;
using System.Text.RegularExpressions;

namespace ValbeLia.Services.Autoscale;

/// <summary>
/// Turns a cluster's "it can scale" recommendation into a new core.<br/>
/// <br/>
/// The licences are reserved first. Then the core's Service is created and the StatefulSet is
/// scaled up by one. Once the pod is ready, the core is registered, licensed and joined to the
/// cluster, and then told its external address if it has one. A pod that never becomes ready
/// is scaled back. A failure after that leaves the core in place and is reported to the operator.
/// </summary>
public sealed class CoreProvisioner
{
    /// <summary>How long a new core gets to become ready before the cluster is scaled back.</summary>
    public static TimeSpan PodTimeout { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>How long a new core gets to tell the server about itself.</summary>
    public static TimeSpan RegisterTimeout { get; set; } = TimeSpan.FromMinutes(3);

    /// <summary>How often the new pod is checked on while it starts.</summary>
    public static TimeSpan PollInterval { get; set; } = TimeSpan.FromSeconds(3);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IKubernetesCluster _kubernetes;
    private readonly ICoreOnboarding _onboarding;
    private readonly IAdminAlerts _alerts;
    private readonly ILogger<CoreProvisioner> _logger;

    public CoreProvisioner(IServiceScopeFactory scopeFactory, IKubernetesCluster kubernetes,
                           ICoreOnboarding onboarding, IAdminAlerts alerts, ILogger<CoreProvisioner> logger)
    {
        _scopeFactory = scopeFactory;
        _kubernetes = kubernetes;
        _onboarding = onboarding;
        _alerts = alerts;
        _logger = logger;
    }

    /// <summary>The conditions the operator is alerted about. They are named in one place, so
    /// the code that raises an alert and the code that clears it use the same name.</summary>
    public static string NoIntrameshCondition(long clusterId) => $"autoscale/{clusterId}/no-intramesh-license";
    public static string NoLicenceCondition(long clusterId) => $"autoscale/{clusterId}/no-licence";
    public static string MaxReplicasCondition(long clusterId) => $"autoscale/{clusterId}/max-replicas";
    public static string FailedCondition(long clusterId) => $"autoscale/{clusterId}/provision-failed";

    // ---------------------------------------------------------------------
    // Pod layout — the convention the cluster manifest follows
    // ---------------------------------------------------------------------

    /// <summary>The name of a core's pod: the StatefulSet's name with the ordinal — pod ordinals
    /// are 0, 1, 2 and the StatefulSet names them so.</summary>
    public static string PodName(AutoscalePolicyModel policy, int ordinal) =>
        policy.StatefulSetName + "-" + ordinal;

    /// <summary>The address another core reaches it at: the pod's own DNS name on the cluster's
    /// headless Service, on the port the core listens on.</summary>
    public static string GrpcUri(AutoscalePolicyModel policy, string pod) =>
        "http://" + pod + "." + policy.HeadlessServiceName + "." + policy.Namespace
               + ".svc.cluster.local:" + policy.GrpcPort;

    /// <summary>Which pod a core's address names, or null if it doesn't name one of the
    /// StatefulSet's pods at all.</summary>
    public static int? OrdinalOf(AutoscalePolicyModel policy, string? grpcUri)
    {
        // A null, relative or unparseable address names no pod, so it gives null and not an
        // exception.
        if (grpcUri == null || !Uri.TryCreate(grpcUri, UriKind.Absolute, out var u))
            return null;
        // The host must be the StatefulSet name, a dash, the digits, and then a dot or the end.
        // For a set named "core", "core-12.core-headless.audio.svc.cluster.local" gives 12 and
        // "core-12x" gives null. The name is escaped so a dot in it matches only a dot.
        var match = Regex.Match(u.Host, "^" + Regex.Escape(policy.StatefulSetName) + @"-(\d+)(\.|$)");
        return match.Success ? int.Parse(match.Groups[1].Value) : null;
    }

    /// <summary>The host text for a core's own site: the cluster's pattern with {n} replaced, so
    /// a cluster reachable at users-{n}.example.com gives each core its own name. Null when it
    /// doesn't use one.</summary>
    public static string? PublicHostFor(AutoscalePolicyModel policy, int ordinal) =>
        !string.IsNullOrWhiteSpace(policy.PublicHost) ? policy.PublicHost.Replace("{n}", ordinal.ToString()) : null;

    /// <summary>The address a core's own site answers on, or null if there is no address.
    /// A cluster with a host pattern answers by the core's own name. An internet-facing core
    /// without a pattern uses its own Service's external address. Otherwise the core uses the
    /// pod's host address. In each case the core's own web port is used.</summary>
    public static string? PublicUrl(AutoscalePolicyModel policy, int ordinal, string? externalAddress, string? hostAddress)
    {
        // The && binds before the ?:, so the external address is used only when there is no host
        // pattern and the core is internet-facing. Only in that case does the URL depend on the
        // load balancer having an address yet.
        var address = string.IsNullOrWhiteSpace(policy.PublicHost)
            && policy.Exposure == CoreExposure.InternetFacing
                ? externalAddress            // each core's own Service has its own vIP
                : (PublicHostFor(policy, ordinal) ?? hostAddress);
        // The port is per core. With a web port base of 8443, ordinal 2 answers on 8445.
        return !string.IsNullOrWhiteSpace(address)
            ? "https://" + HostAddress.WithPort(address, policy.WebPortBase + ordinal) + "/"
            : null;
    }

    // ---------------------------------------------------------------------
    // Growing
    // ---------------------------------------------------------------------

    /// <summary>Adds a core for the cluster the policy governs, and reports what happened.
    /// Safe to call when nothing's the matter — it adds one, or says it couldn't.</summary>
    public async Task<ProvisionOutcome> ProvisionAsync(AutoscalePolicyModel policy, string clusterName, string reason, CancellationToken ct)
    {
        var clusterId = policy.IntrameshClusterModelId;
        // A missing or unreadable licence template reserves an empty set and does not fail the
        // run.
        var template = LicenseItems.Parse(policy.NewCoreLicence) ?? new Dictionary<string, int>();
        // The row is written before any work, so every way out below has a row to finish.
        var op = await StartAsync(clusterId, reason, ct);

        // The licences are an answer up front — there's no point starting a pod that can't
        // be given one.
        long configurationId;
        ReserveOutcome reserved;
        // The scope, and the DbContext with it, lives only for the reservation. Each later write
        // uses its own scope.
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var cluster = await db.IntrameshCluster.Where(c => c.Id == clusterId)
                .Select(c => c.AudioNetworkConfigurationModelId).FirstAsync(ct);
            configurationId = cluster;
            var pool = scope.ServiceProvider.GetRequiredService<LicensePoolService>();
            reserved = await pool.TryReserveNewCoreAsync(clusterId, template, ct);
        }
        if (!reserved.Ok)
        {
            // The intramesh shortage gets its own condition and wording. Clearing one kind of
            // shortage leaves an alert about the other standing.
            var intrameshShort = reserved.Item == "intramesh_cores";
            var shortLabel = LicenseItems.Label(reserved.Item ?? "");
            var title = intrameshShort
                ? "Unable to provision a new instance for \"" + clusterName + "\": no intramesh licences left in its pool"
                : "Unable to provision a new instance for \"" + clusterName + "\": its licence pool is short of " + shortLabel;
            var detail = intrameshShort
                ? $"The cluster needs {reserved.Needed} intramesh core licences and its pool has {reserved.Available}. " + "Its cores are overloaded (" + reason + "). Add intramesh licences to the pool."
                : $"A new core starts with {reserved.Needed} {shortLabel} and the pool has {reserved.Available} free. " + "Its cores are overloaded (" + reason + "). Add licences to the pool or lower the new core's share.";
            await _alerts.RaiseAsync(intrameshShort
                ? NoIntrameshCondition(clusterId) : NoLicenceCondition(clusterId),
                SystemEventSeverity.Error, title, detail, ct);
            await FinishAsync(op, ScaleStep.Failed, title, ct);
            return new ProvisionOutcome(false, null, null, null, title);
        }
        // Both shortage alerts clear once a reservation succeeds, so an alert from an earlier
        // short pool doesn't outlive the shortage.
        await _alerts.ClearAsync(NoIntrameshCondition(clusterId), ct);
        await _alerts.ClearAsync(NoLicenceCondition(clusterId), ct);

        var replicas = await _kubernetes.GetReplicasAsync(policy.Namespace, policy.StatefulSetName, ct);
        if (replicas >= policy.MaxReplicas)
        {
            var title = "\"" + clusterName + "\" is at its most cores (" + policy.MaxReplicas + ") and can't scale further";
            await _alerts.RaiseAsync(MaxReplicasCondition(clusterId), SystemEventSeverity.Warning,
                title, "Its cores are overloaded (" + reason + "). Raise the maximum to let it grow.", ct);
            await FinishAsync(op, ScaleStep.Failed, title, ct);
            return new ProvisionOutcome(false, null, null, null, title);
        }
        // The max-replicas alert is cleared only after the count is known to be below the maximum.
        await _alerts.ClearAsync(MaxReplicasCondition(clusterId), ct);

        // Existing pods are taken to be 0 to replicas-1. With 3 replicas the new pod is ordinal 3,
        // "<set>-3".
        var ordinal = replicas;     // pods are numbered from zero, so the next one is the count
        var pod = PodName(policy, ordinal);
        op.Ordinal = ordinal;
        op.PodName = pod;
        // Each step is recorded before its work is attempted, so a failure leaves the row at the
        // step that failed. The setup failure message relies on this through op.Step.
        await StepAsync(op, ScaleStep.ServiceCreated, ct);

        // The service goes first, so DNS has the name by the time the pod wants it and the pod
        // never races for it.
        var serviceOptions = CoreServiceTemplate.For(policy, ordinal, pod);
        string? external;
        try
        {
            // Null here means the Service has no external address yet. The address is asked for
            // again further down.
            external = await _kubernetes.EnsureCoreServiceAsync(policy.Namespace, pod,
                policy.WebPortBase + ordinal, policy.Exposure, serviceOptions, ct);
            // Scaling comes only after the Service exists. If creating the Service throws, the
            // replica count is never touched.
            await _kubernetes.SetReplicasAsync(policy.Namespace, policy.StatefulSetName, replicas + 1, ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            return await FailAsync(op, clusterName, "Kubernetes refused to add " + pod + ": " + e.Message, ct);
        }
        await StepAsync(op, ScaleStep.PodStarted, ct);

        // Wait for the pod to be ready, keeping its last status: its host address is needed
        // for the core's site later.
        var deadline = DateTimeOffset.UtcNow + PodTimeout;
        CorePodStatus status;
        while (true)
        {
            // Status is fetched before the deadline check, so a pod that is ready on the last poll
            // still counts.
            status = await _kubernetes.GetPodAsync(policy.Namespace, pod, ct);
            if (status.Ready)
                break;
            if (DateTimeOffset.UtcNow > deadline)
            {
                // Scaling back is more likely to help than leaving a pod that never joined the
                // cluster sitting there. The service goes too — it was made for a pod that
                // didn't make it.
                await RollBackAsync(policy, pod, replicas, ct);
                return await FailAsync(op, clusterName,
                    pod + " didn't become ready within " + PodTimeout.TotalMinutes.ToString("0") +
                    " minutes (it was " + (status.Phase ?? "not created") + "). The cluster was scaled back.", ct);
            }
            // Cancellation during the wait throws out of the loop without rolling back.
            await Task.Delay(PollInterval, ct);
        }

        long instanceId;
        try
        {
            await StepAsync(op, ScaleStep.Registered, ct);
            // Registration is given its own timeout, separate from the pod's readiness timeout.
            instanceId = await _onboarding.RegisterAsync(pod, GrpcUri(policy, pod), configurationId, RegisterTimeout, ct);
            // The instance id is kept on the row as soon as it exists. A later failure then
            // reports which instance was left half set up.
            op.AtherInstanceModelId = instanceId;
            await StepAsync(op, ScaleStep.Licensed, ct);
            await _onboarding.LicenseAsync(clusterId, instanceId, template, ct);
            await StepAsync(op, ScaleStep.Joined, ct);
            await _onboarding.JoinAsync(clusterId, instanceId, ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // The core's running but it isn't one — the operator needs to know it's there to be
            // finished off, not that nothing happened.
            return await FailAsync(op, clusterName, pod + " started but couldn't be set up at step "
                + op.Step + ": " + e.Message, ct);
        }
        await StepAsync(op, ScaleStep.Advertising, ct);

        // The address is Kubernetes's to give, and there's a moment between starting a load
        // balancer Service and the address existing — so wait a little for it before the core
        // is told it has one.
        if (policy.Exposure == CoreExposure.InternetFacing && external == null
            && string.IsNullOrWhiteSpace(policy.PublicHost))
        {
            // The extra wait is fixed at two minutes. Each pass asks for the Service again with
            // the same settings to read its address.
            var got = DateTimeOffset.UtcNow + TimeSpan.FromMinutes(2);
            while (external == null && DateTimeOffset.UtcNow < got)
            {
                await Task.Delay(PollInterval, ct);
                external = await _kubernetes.EnsureCoreServiceAsync(policy.Namespace, pod,
                    policy.WebPortBase + ordinal, policy.Exposure, serviceOptions, ct);
            }
        }

        // The host address comes from the last poll, the one that found the pod ready.
        var url = PublicUrl(policy, ordinal, external, status.HostIp);
        if (policy.Exposure == CoreExposure.InternetFacing && external != null)
        {
            try
            {
                await _onboarding.AdvertiseAsync(instanceId, external, ct);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                _logger.LogWarning(e, "Autoscaling: couldn't tell {Pod} its address {Address}", pod, external);
            }
        }

        // A success clears any earlier provision failure for this cluster.
        await _alerts.ClearAsync(FailedCondition(clusterId), ct);
        var message = "Added " + pod + " to \"" + clusterName + "\""
            + (url != null ? ". New users go to " + url : "");
        await _alerts.EventAsync(SystemEventSeverity.Info, message, "Because " + reason + ".", ct);
        await FinishAsync(op, ScaleStep.Complete, null, ct);
        _logger.LogInformation("Autoscaling: {Message}", message);
        return new ProvisionOutcome(true, instanceId, pod, url, message);
    }

    private async Task RollBackAsync(AutoscalePolicyModel policy, string pod, int replicas, CancellationToken ct)
    {
        try
        {
            // The count is lowered only if it is still exactly the one this run set. A count
            // changed by someone else in the meantime is left alone.
            if (await _kubernetes.GetReplicasAsync(policy.Namespace, policy.StatefulSetName, ct) == replicas + 1)
                await _kubernetes.SetReplicasAsync(policy.Namespace, policy.StatefulSetName, replicas, ct);
            // The Service is deleted whether or not the count was lowered.
            await _kubernetes.DeleteCoreServiceAsync(policy.Namespace, pod, ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            _logger.LogWarning(e, "Autoscaling: couldn't scale back after {Pod} failed to start", pod);
        }
    }

    private async Task<ProvisionOutcome> FailAsync(ScaleOperationModel op, string clusterName, string error, CancellationToken ct)
    {
        var title = "Unable to provision a new instance for \"" + clusterName + "\"";
        await _alerts.RaiseAsync(FailedCondition(op.IntrameshClusterModelId), SystemEventSeverity.Error, title, error, ct);
        await FinishAsync(op, ScaleStep.Failed, error, ct);
        _logger.LogWarning("Autoscaling: {Error}", error);
        // The pod name is always set here. The instance id is set only if registration got that
        // far, and the URL is always null.
        return new ProvisionOutcome(false, op.AtherInstanceModelId, op.PodName, null, error);
    }

    // ---------------------------------------------------------------------
    // The operation's own row
    // ---------------------------------------------------------------------

    private async Task<ScaleOperationModel> StartAsync(long clusterId, string reason, CancellationToken ct)
    {
        // The row is saved in a scope that is then disposed. Later saves attach the same object to
        // a fresh context.
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var op = new ScaleOperationModel
        {
            IntrameshClusterModelId = clusterId,
            Step = ScaleStep.Licences,
            Reason = Truncate(reason, 500),
        };
        db.ScaleOperation.Add(op);
        await db.SaveChangesAsync(ct);
        return op;
    }

    private Task StepAsync(ScaleOperationModel op, ScaleStep step, CancellationToken ct)
    {
        op.Step = step;
        return SaveAsync(op, ct);
    }

    private Task FinishAsync(ScaleOperationModel op, ScaleStep step, string? error, CancellationToken ct)
    {
        op.Step = step;
        op.Error = error == null ? null : Truncate(error, 1000);
        op.FinishedAt = DateTimeOffset.UtcNow;
        return SaveAsync(op, ct);
    }

    private async Task SaveAsync(ScaleOperationModel op, CancellationToken ct)
    {
        op.UpdatedAt = DateTimeOffset.UtcNow;
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        // Update attaches the detached row and marks every column modified, so the whole row is
        // written each time.
        db.ScaleOperation.Update(op);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// This cuts by UTF-16 units, so a surrogate pair can be split at the limit.
    /// </summary>
    private static string Truncate(string s, int max) => s.Length <= max ? s : s[..max];
}
