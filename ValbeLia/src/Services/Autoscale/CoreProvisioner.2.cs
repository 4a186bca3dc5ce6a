using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Notifications;

namespace ValbeLia.Services.Autoscale;

/// <summary>
/// Brings another core online: sizes it, licences it, joins it to its cluster.
///
/// The order is what keeps a broken core out of anyone's call.
///
/// If the new pod never becomes ready the replica count is put back and its
/// service is removed, so the cluster doesn't carry a core nobody can reach.
///
/// NewCoreLicence is a template with one value per item (the same parse the
/// generator uses for licences it prints). Nothing is taken out of the pool until
/// a new core is actually added, so a policy that's off costs nothing.
/// </summary>
public sealed class CoreProvisioner(
    IServiceScopeFactory scopeFactory,
    IKubernetesCluster kubernetes,
    ICoreOnboarding onboarding,
    IAdminAlerts alerts,
    ILogger<CoreProvisioner> logger)
{
    /// <summary>
    /// Alert conditions. Keyed per cluster so one full pool doesn't silence another's.
    /// </summary>
    public static string NoIntrameshCondition(long clusterId) => $"autoscale/{clusterId}/no-intramesh-license";
    /// <summary>
    /// The same key is used to raise and to clear an alert, so these strings must stay stable.
    /// </summary>
    public static string NoLicenceCondition(long clusterId)   => $"autoscale/{clusterId}/no-licence";
    public static string MaxReplicasCondition(long clusterId) => $"autoscale/{clusterId}/max-replicas";
    public static string FailedCondition(long clusterId)      => $"autoscale/{clusterId}/provision-failed";

    /// <summary>Timeout for a newly created pod to become ready.</summary>
    public static TimeSpan PodTimeout { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>Timeout for the new core to register with the cluster and join it.</summary>
    public static TimeSpan RegisterTimeout { get; set; } = TimeSpan.FromMinutes(3);

    /// <summary>How often to poll the pod and the core's registration.</summary>
    public static TimeSpan PollInterval { get; set; } = TimeSpan.FromSeconds(3);

    private readonly IServiceScopeFactory _scopeFactory = scopeFactory;
    private readonly IKubernetesCluster _kubernetes = kubernetes;
    private readonly ICoreOnboarding _onboarding = onboarding;
    private readonly IAdminAlerts _alerts = alerts;
    private readonly ILogger<CoreProvisioner> _logger = logger;

    /// <summary>The name the generator gives the pod at a given position.</summary>
    public static string PodName(AutoscalePolicyModel policy, int ordinal)
        => $"{policy.StatefulSetName}-{ordinal}";

    /// <summary>
    /// The address another core reaches this one's API at. The host half is what
    /// the generator writes to CoreGrpcServices; the rest comes from there too.
    /// </summary>
    public static string GrpcUri(AutoscalePolicyModel policy, string pod)
        => $"http://{pod}.{policy.HeadlessServiceName}.{policy.Namespace}.svc.cluster.local:{policy.GrpcPort}";

    /// <summary>The position a core's address says it is, or null for a core not run by this policy.</summary>
    public static int? OrdinalOf(AutoscalePolicyModel policy, string? grpcUri)
    {
        if (grpcUri is null || !Uri.TryCreate(grpcUri, UriKind.Absolute, out var uri)) return null;
        // The host must start with the StatefulSet name, a dash and digits, then end or continue
        // with a dot. For a set named "core", "core-12.h.ns.svc.cluster.local" gives 12, while
        // "core-12x" and "corex-1" give null.
        var match = Regex.Match(uri.Host, "^" + Regex.Escape(policy.StatefulSetName) + @"-(\d+)(\.|$)");
        // Digits the regex accepted can still overflow an int, and int.Parse throws in that case.
        return match.Success ? int.Parse(match.Groups[1].Value) : null;
    }

    /// <summary>The host text for a core's own site: the cluster's pattern with {n} replaced, so
    /// a cluster reachable at users-{n}.example.com gives each core its own name. Null when it
    /// doesn't use one.</summary>
    public static string? PublicHostFor(AutoscalePolicyModel policy, int ordinal) =>
        !string.IsNullOrWhiteSpace(policy.PublicHost) ? policy.PublicHost.Replace("{n}", ordinal.ToString()) : null;

    /// <summary>
    /// A new core's own URL. One address per core or the webphone's failover
    /// contract doesn't hold: each must describe exactly itself.
    /// </summary>
    public static string? PublicUrl(AutoscalePolicyModel policy, int ordinal, string? externalAddress, string? hostAddress)
    {
        // PublicHost wins whenever it is set. Without it, a LoadBalancer core uses the external address
        // and any other exposure uses the node's host address.
        var address = policy.Exposure == CoreExposure.LoadBalancer && string.IsNullOrWhiteSpace(policy.PublicHost)
            ? externalAddress
            : string.IsNullOrWhiteSpace(policy.PublicHost)
                ? hostAddress
                : policy.PublicHost.Replace("{n}", ordinal.ToString());
        // When no address can be found, the result is null rather than a URL with an empty host.
        return string.IsNullOrWhiteSpace(address) ? null : $"https://{address}:{policy.WebPortBase + ordinal}/";
    }

    /// <summary>
    /// Add one core to a cluster.
    /// </summary>
    public async Task<ProvisionOutcome> ProvisionAsync(
        AutoscalePolicyModel policy, string clusterName, string reason, CancellationToken ct)
    {
        var clusterId = policy.IntrameshClusterModelId;
        // A licence string that doesn't parse leaves the template empty, so the new core is
        // reserved and licensed with no items.
        var template = LicenseItems.Parse(policy.NewCoreLicence) ?? new Dictionary<string, int>();

        // The operation row is written before anything else, so every exit below, including a
        // licence shortage, leaves a record.
        var operation = await StartAsync(clusterId, reason, ct);

        long configurationId;
        ReserveOutcome reserved;
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();

            configurationId = await db.IntrameshCluster
                .Where(c => c.Id == clusterId)
                .Select(c => c.AudioNetworkConfigurationModelId)
                .FirstAsync(ct);

            // Nothing is moved yet; a policy that's off or a cluster that never
            // scales costs the pool nothing.
            reserved = await scope.ServiceProvider.GetRequiredService<LicensePoolService>()
                .TryReserveNewCoreAsync(clusterId, template, ct);
        }

        string title;

        if (!reserved.Ok)
        {
            // Only a shortage of intramesh_cores gets its own alert condition. A shortage of any
            // other item shares the general no-licence condition.
            var noIntrameshAvailable = reserved.Item == "intramesh_cores";
            var label = LicenseItems.Label(reserved.Item ?? "");
            title = noIntrameshAvailable
                ? $"Unable to provision a new instance for \"{clusterName}\": no intramesh licences left in its pool"
                : $"Unable to provision a new instance for \"{clusterName}\": its licence pool is short of {label}";

            var hint = noIntrameshAvailable
                ? $"The cluster needs {reserved.Needed} intramesh core licences and its pool has {reserved.Available}. " +
                  $"Its cores are overloaded ({reason}). Add intramesh licences to the pool."
                : $"A new core starts with {reserved.Needed} {label} and the pool has {reserved.Available} free. " +
                  $"Its cores are overloaded ({reason}). Add licences to the pool or lower the new core's share.";

            await _alerts.RaiseAsync(noIntrameshAvailable
                    ? NoIntrameshCondition(clusterId)
                    : NoLicenceCondition(clusterId),
                SystemEventSeverity.Alarm, title, hint, ct);
            await FinishAsync(operation, ScaleStep.Failed, title, ct);
            return new ProvisionOutcome(false, null, null, null, title);
        }

        // Both licence conditions are cleared once a reservation succeeds, so an earlier shortage
        // alert goes away by itself.
        await _alerts.ClearAsync(NoIntrameshCondition(clusterId), ct);
        await _alerts.ClearAsync(NoLicenceCondition(clusterId), ct);

        var replicas = await _kubernetes.GetReplicasAsync(policy.Namespace, policy.StatefulSetName, ct);
        // The check uses the live replica count rather than the number of cores in the database.
        if (replicas >= policy.MaxReplicas)
        {
            title = $"\"{clusterName}\" is at its most cores ({policy.MaxReplicas}) and can't scale further";
            await _alerts.RaiseAsync(MaxReplicasCondition(clusterId), SystemEventSeverity.Warning, title,
                $"Its cores are overloaded ({reason}). Raise the maximum to let it grow.", ct);
            await FinishAsync(operation, ScaleStep.Failed, title, ct);
            return new ProvisionOutcome(false, null, null, null, title);
        }

        // This is cleared only after the limit check has passed, so an over-limit alert stays
        // raised until there is room.
        await _alerts.ClearAsync(MaxReplicasCondition(clusterId), ct);

        // A StatefulSet numbers its pods from zero, so the next pod's position equals the current
        // replica count. With 3 replicas, pods -0, -1 and -2 exist and the new one is -3.
        var ordinal = replicas;
        var pod = PodName(policy, ordinal);
        operation.Ordinal = ordinal;
        operation.PodName = pod;
        await StepAsync(operation, ScaleStep.Scaling, ct);

        string? external;
        try
        {
            // The service has to exist before the workload is scaled: if the pod
            // came first the cluster-info initContainer would seed core.config
            // with its own address, and that file is only written the first time.
            external = await _kubernetes.EnsureCoreServiceAsync(
                policy.Namespace, pod, policy.WebPortBase + ordinal, policy.Exposure, ct);
            // The count is set to the value read above plus one, not incremented remotely.
            await _kubernetes.SetReplicasAsync(policy.Namespace, policy.StatefulSetName, replicas + 1, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            return await FailAsync(operation, clusterName, $"Kubernetes refused to add {pod}: {ex.Message}", ct);
        }

        await StepAsync(operation, ScaleStep.WaitingForPod, ct);

        var podDeadline = DateTimeOffset.UtcNow + PodTimeout;
        CorePodStatus status;
        // The last status read is kept after the loop because its HostIp becomes the public URL
        // when no other address is configured.
        while ((status = await _kubernetes.GetPodAsync(policy.Namespace, pod, ct)).Ready is false)
        {
            // The deadline is checked only after a not-ready read, so a pod that turns ready on
            // its final poll still counts as a success.
            if (DateTimeOffset.UtcNow > podDeadline)
            {
                await RollBackAsync(policy, pod, replicas, ct);
                return await FailAsync(operation, clusterName,
                    $"{pod} didn't become ready within {PodTimeout.TotalMinutes:0} minutes " +
                    $"(it was {status.Phase ?? "not created"}). The cluster was scaled back.", ct);
            }

            await Task.Delay(PollInterval, ct);
        }

        long instanceId;
        try
        {
            await StepAsync(operation, ScaleStep.Registering, ct);
            // Registration must finish first because licensing and joining both need the instance
            // id it returns.
            instanceId = await _onboarding.RegisterAsync(pod, GrpcUri(policy, pod), configurationId, RegisterTimeout, ct);
            // The id is stored on the operation at once, so a failure in licensing or joining
            // still reports which instance was created.
            operation.AtherInstanceModelId = instanceId;
            await StepAsync(operation, ScaleStep.Licensing, ct);

            await _onboarding.LicenseAsync(clusterId, instanceId, template, ct);

            await StepAsync(operation, ScaleStep.Joining, ct);
            await _onboarding.JoinAsync(clusterId, instanceId, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // The message names the step that was last recorded, because each stage saves its step
            // before it starts.
            return await FailAsync(operation, clusterName,
                $"{pod} started but couldn't be set up at step {operation.Step}: {ex.Message}", ct);
        }

        await StepAsync(operation, ScaleStep.Registering, ct);

        // The external address is assigned shortly after the service is created.
        // Poll briefly; if none arrives the new core is left without a public URL.
        if (policy.Exposure == CoreExposure.LoadBalancer && external is null && string.IsNullOrWhiteSpace(policy.PublicHost))
        {
            var until = DateTimeOffset.UtcNow + TimeSpan.FromMinutes(2);
            while (external is null && DateTimeOffset.UtcNow < until)
            {
                await Task.Delay(PollInterval, ct);
                // Calling this again on the existing service returns its address once one has been
                // assigned.
                external = await _kubernetes.EnsureCoreServiceAsync(policy.Namespace, pod, policy.WebPortBase + ordinal, policy.Exposure, ct);
            }
        }

        var url = PublicUrl(policy, ordinal, external, status.HostIp);
        // A failure here only logs a warning. The core is already joined, so provisioning still
        // counts as successful.
        if (policy.Exposure == CoreExposure.LoadBalancer && external is not null)
        {
            // The core started without knowing its address, so its own blank
            // registration said "not reachable". It has the address now; tell it.
            try { await _onboarding.AdvertiseAsync(instanceId, external, ct); }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "Autoscaling: couldn't tell {Pod} its address {Address}", pod, external);
            }
        }

        // The failed-provision alert is cleared only by a full success.
        await _alerts.ClearAsync(FailedCondition(clusterId), ct);
        var message = $"Added {pod} to \"{clusterName}\"" +
            (url is null ? "" : $". New users go to {url}");
        await _alerts.EventAsync(SystemEventSeverity.Info, message, $"Because {reason}.", ct);
        await FinishAsync(operation, ScaleStep.Done, null, ct);
        _logger.LogInformation("Autoscaling: {Message}", message);

        return new ProvisionOutcome(true, instanceId, pod, url, message);
    }

    /// <summary>
    /// Put the cluster back the way it was. Only reverses what this attempt did:
    /// whether the replica count still includes the pod that failed, and whether
    /// its service still exists.
    /// </summary>
    private async Task RollBackAsync(AutoscalePolicyModel policy, string pod, int replicas, CancellationToken ct)
    {
        try
        {
            var now = await _kubernetes.GetReplicasAsync(policy.Namespace, policy.StatefulSetName, ct);
            // Scale back only if the count is still exactly what this attempt set. If something
            // else has changed it since, the count is left alone rather than overwriting that
            // change.
            if (now == replicas + 1)
                await _kubernetes.SetReplicasAsync(policy.Namespace, policy.StatefulSetName, replicas, ct);

            // The service is removed whether or not the count was reverted, because it was created
            // for this pod alone.
            await _kubernetes.DeleteCoreServiceAsync(policy.Namespace, pod, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Autoscaling: couldn't scale back after {Pod} failed to start", pod);
        }
    }

    /// <summary>Records a failure and raises the admin alert with its stage.</summary>
    private async Task<ProvisionOutcome> FailAsync(
        ScaleOperationModel operation, string clusterName, string error, CancellationToken ct)
    {
        // All failures after the reservation share one alert condition per cluster, so a later
        // failure replaces an earlier one's text.
        var title = $"Unable to provision a new instance for \"{clusterName}\"";

        await _alerts.RaiseAsync(FailedCondition(operation.IntrameshClusterModelId),
            SystemEventSeverity.Alarm, title, error, ct);
        await FinishAsync(operation, ScaleStep.Failed, error, ct);
        _logger.LogWarning("Autoscaling: {Error}", error);
        // Whatever instance and pod were reached are returned so the caller can see how far the
        // attempt got.
        return new ProvisionOutcome(false, operation.AtherInstanceModelId, operation.PodName, null, error);
    }

    private async Task<ScaleOperationModel> StartAsync(long clusterId, string reason, CancellationToken ct)
    {
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        var operation = new ScaleOperationModel
        {
            Id = null,
            IntrameshClusterModelId = clusterId,
            Step = ScaleStep.Reserving,
            Reason = Truncate(reason, 500)
        };
        db.ScaleOperation.Add(operation);
        await db.SaveChangesAsync(ct);
        return operation;
    }

    private Task StepAsync(ScaleOperationModel operation, ScaleStep step, CancellationToken ct)
    {
        operation.Step = step;
        return SaveAsync(operation, ct);
    }

    private Task FinishAsync(ScaleOperationModel operation, ScaleStep step, string? error, CancellationToken ct)
    {
        operation.Step = step;
        operation.Error = error is null ? null : Truncate(error, 1000);
        operation.FinishedAt = DateTimeOffset.UtcNow;
        return SaveAsync(operation, ct);
    }

    /// <summary>
    /// Each save uses a fresh scope, and Update attaches the detached operation, so every column is
    /// written each time, not only the changed ones.
    /// </summary>
    private async Task SaveAsync(ScaleOperationModel operation, CancellationToken ct)
    {
        operation.UpdatedAt = DateTimeOffset.UtcNow;
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        db.ScaleOperation.Update(operation);
        await db.SaveChangesAsync(ct);
    }

    private static string Truncate(string s, int max) => s.Length <= max ? s : s[..max];
}

/// <param name="Exists">There is a pod with this name, whatever state it's in</param>
/// <param name="Ready">It is Running and every container is ready</param>
/// <param name="PodIp">Its address on the cluster network</param>
/// <param name="HostIp">The node it's running on</param>
public sealed record CorePodStatus(bool Exists, bool Ready, string? PodIp, string? HostIp, string? Phase);
