/*
 * Wraps the Kubernetes API for autoscaling: it scales StatefulSets, reads pod readiness, exposes a
 * pod through its own Service and holds a coordination Lease. The constructor picks in-cluster
 * configuration first, then a kubeconfig file; if neither works, the client stays null. In that
 * case Available is false and every API member throws InvalidOperationException through Client.
 * Each call maps HTTP 404 to "absent" and lets other API errors propagate, except HoldLeaseAsync,
 * which also maps 409 to false.
 */
using k8s;

namespace ValbeLia.Services.Autoscale;

/// <summary>
/// Talks to Kubernetes through the official .NET client (k8s).
/// </summary>
public sealed class KubernetesCluster : IKubernetesCluster
{
    /// <summary>null when no usable Kubernetes API was found.</summary>
    private readonly k8s.IKubernetes? _client;

    private readonly ILogger<KubernetesCluster> _logger;

    public KubernetesCluster(ILogger<KubernetesCluster> logger)
    {
        _logger = logger;

        // A failure while building the configuration is logged and swallowed, so the constructor
        // never throws and Available simply reports false.
        try
        {
            k8s.KubernetesClientConfiguration? config = null;
            // The in-cluster check runs first, so a pod ignores any kubeconfig that happens to be
            // present.
            if (k8s.KubernetesClientConfiguration.IsInCluster())
            {
                config = k8s.KubernetesClientConfiguration.InClusterConfig();
            }
            else if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("KUBECONFIG")) || File.Exists(k8s.KubernetesClientConfiguration.KubeConfigDefaultLocation))
            {
                // Lets an Admin running outside the cluster use its kubeconfig.
                config = k8s.KubernetesClientConfiguration.BuildConfigFromConfigFile();
            }

            // When neither source applied, config is still null here and nothing is logged.
            if (config is not null)
            {
                _client = new k8s.Kubernetes(config);
                _logger.LogInformation("Autoscaling: using the Kubernetes API at {Host}", config.Host);
            }
        }
        catch (Exception ex)
        {
            _logger.LogInformation("Autoscaling: no Kubernetes cluster available ({Reason})", ex.Message);
        }
    }

    /// <summary>
    /// Callers should check this first, because every other member goes through Client.
    /// </summary>
    public bool Available => _client is not null;

    private k8s.IKubernetes Client => _client ?? throw new InvalidOperationException("Admin isn't connected to a Kubernetes cluster.");

    public async Task<int> GetReplicasAsync(string ns, string statefulSet, CancellationToken ct)
    {
        var scale = await Client.AppsV1.ReadNamespacedStatefulSetScaleAsync(statefulSet, ns, cancellationToken: ct);
        // A scale object without spec or replicas is reported as 0.
        return scale.Spec?.Replicas ?? 0;
    }

    public async Task SetReplicasAsync(string ns, string statefulSet, int replicas, CancellationToken ct)
    {
        // The scale subresource takes a JSON merge patch, so the "spec" wrapper is required here.
        var patch = new k8s.Models.V1Patch(new { spec = new { replicas } }, k8s.Models.V1Patch.PatchType.MergePatch);
        await Client.AppsV1.PatchNamespacedStatefulSetScaleAsync(patch, statefulSet, ns, cancellationToken: ct);
    }

    public async Task<CorePodStatus> GetPodAsync(string ns, string podName, CancellationToken ct)
    {
        try
        {
            var pod = await Client.CoreV1.ReadNamespacedPodAsync(podName, ns, cancellationToken: ct);
            // A pod counts as ready only with a "Ready" condition whose status is exactly "True";
            // missing status or conditions mean not ready.
            var ready = pod.Status?.Conditions?.Any(c => c.Type == "Ready" && c.Status == "True") ?? false;
            return new CorePodStatus(true, ready, pod.Status?.PodIP, pod.Status?.HostIP, pod.Status?.Phase);
        }
        catch (k8s.Autorest.HttpOperationException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            // A missing pod is reported as not existing, not ready and with null addresses, rather
            // than as an exception.
            return new CorePodStatus(false, false, null, null, null);
        }
    }

    /// <summary>Exposes a single core through its own service; returns the LoadBalancer address once it exists.</summary>
    public async Task<string?> EnsureCoreServiceAsync(string ns, string podName, int port, ValbeLia.Models.CoreExposure exposure, CancellationToken ct)
    {
        if (exposure == ValbeLia.Models.CoreExposure.HostNetwork)
        {
            // HostNetwork exposure needs no service, so nothing is created and there is no address.
            return null;
        }

        // Any exposure other than HostNetwork or LoadBalancer gets a NodePort service.
        var type = exposure == ValbeLia.Models.CoreExposure.LoadBalancer ? "LoadBalancer" : "NodePort";
        // This stays null when the service doesn't exist; any other read error propagates.
        k8s.Models.V1Service? existing = null;
        try
        {
            existing = await Client.CoreV1.ReadNamespacedServiceAsync(podName, ns, cancellationToken: ct);
        }
        catch (k8s.Autorest.HttpOperationException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
        }

        // An existing service is returned unchanged; its type and ports are not compared, so a new
        // exposure or port only takes effect after DeleteCoreServiceAsync.
        if (existing is null)
        {
            // The service takes the pod's name and selects only that pod through the StatefulSet
            // pod-name label, with TCP and UDP on the same port. For NodePort, the node port
            // equals the service port (30443 is exposed as 30443 on the nodes), so it must lie in
            // the cluster's node port range. For LoadBalancer, the node port is left to the
            // cluster.
            var service = new k8s.Models.V1Service
            {
                Metadata = new k8s.Models.V1ObjectMeta { Name = podName, NamespaceProperty = ns, Labels = new Dictionary<string, string> { ["app.kubernetes.io/name"] = "athercore", ["app.kubernetes.io/managed-by"] = "bradavik" } },
                Spec = new k8s.Models.V1ServiceSpec
                {
                    Type = type,
                    Selector = new Dictionary<string, string> { ["statefulset.kubernetes.io/pod-name"] = podName },
                    Ports = new List<k8s.Models.V1ServicePort>
                    {
                        new() { Name = "panel", Protocol = "TCP", Port = port, TargetPort = port, NodePort = exposure == ValbeLia.Models.CoreExposure.NodePort ? port : null },
                        new() { Name = "webrtc", Protocol = "UDP", Port = port, TargetPort = port, NodePort = exposure == ValbeLia.Models.CoreExposure.NodePort ? port : null },
                    },
                    ExternalTrafficPolicy = "Local"
                }
            };

            // The create response usually has no load balancer ingress yet, so the first call for
            // a LoadBalancer returns null and callers must call again later.
            existing = await Client.CoreV1.CreateNamespacedServiceAsync(service, ns, cancellationToken: ct);
            _logger.LogInformation("Autoscaling: created {Type} service {Service} on port {Port}", type, podName, port);
        }

        // The first ingress wins, with its IP preferred over its hostname; NodePort services have
        // none and return null.
        var ingress = existing.Status?.LoadBalancer?.Ingress?.FirstOrDefault();
        return ingress?.Ip ?? ingress?.Hostname;
    }

    public async Task DeleteCoreServiceAsync(string ns, string podName, CancellationToken ct)
    {
        try
        {
            // Deleting a service that is already gone counts as success, so repeated calls are
            // harmless.
            await Client.CoreV1.DeleteNamespacedServiceAsync(podName, ns, cancellationToken: ct);
        }
        catch (k8s.Autorest.HttpOperationException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
        }
    }

    /// <summary>Acquires (or renews) a Lease so two Admins never drive it at once.</summary>
    public async Task<bool> HoldLeaseAsync(string ns, string lease, string holder, TimeSpan duration, CancellationToken ct)
    {
        // The time is taken once, so acquire, renew and expiry checks all use the same instant.
        var now = DateTime.UtcNow;
        k8s.Models.V1Lease? existing = null;
        try
        {
            existing = await Client.CoordinationV1.ReadNamespacedLeaseAsync(lease, ns, cancellationToken: ct);
        }
        catch (k8s.Autorest.HttpOperationException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
        }

        try
        {
            if (existing is null)
            {
                // If another Admin creates the same lease first, the create fails with 409 and the
                // catch below returns false.
                var created = new k8s.Models.V1Lease
                {
                    Metadata = new k8s.Models.V1ObjectMeta { Name = lease, NamespaceProperty = ns },
                    Spec = new k8s.Models.V1LeaseSpec { HolderIdentity = holder, LeaseDurationSeconds = (int)duration.TotalSeconds, AcquireTime = now, RenewTime = now }
                };
                await Client.CoordinationV1.CreateNamespacedLeaseAsync(created, ns, cancellationToken: ct);
                return true;
            }

            var spec = existing.Spec ?? new k8s.Models.V1LeaseSpec();
            // The lease counts as expired when it has no renew time or renew time plus duration is
            // before now. For example, a lease renewed at t with 15 seconds expires once now
            // passes t+15s; a missing duration counts as 0.
            var expired = spec.RenewTime is null || spec.RenewTime.Value.AddSeconds(spec.LeaseDurationSeconds ?? 0) < now;
            // Another holder with an unexpired lease keeps it, and nothing is written.
            if (spec.HolderIdentity != holder && !expired)
            {
                return false;
            }

            // AcquireTime changes only on a takeover; a plain renewal keeps the original acquire
            // time.
            if (spec.HolderIdentity != holder)
            {
                spec.AcquireTime = now;
            }

            spec.HolderIdentity = holder;
            spec.LeaseDurationSeconds = (int)duration.TotalSeconds;
            spec.RenewTime = now;
            existing.Spec = spec;
            // The replace carries the resourceVersion from the read above, so a write by another
            // Admin in between makes the server answer 409.
            await Client.CoordinationV1.ReplaceNamespacedLeaseAsync(existing, lease, ns, cancellationToken: ct);
            return true;
        }
        catch (k8s.Autorest.HttpOperationException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.Conflict)
        {
            // Another Admin won the race.
            return false;
        }
    }
}
