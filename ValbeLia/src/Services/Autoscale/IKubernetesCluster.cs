/*
 * Declares the Kubernetes operations autoscaling needs: read and set a stateful set's replica
 * count, read a core pod's status, create or delete the service exposing that pod, and hold a
 * named lease for a holder.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.Autoscale;

public interface IKubernetesCluster
{
    bool Available { get; }

    Task<int> GetReplicasAsync(string ns, string statefulSet, CancellationToken ct);

    Task SetReplicasAsync(string ns, string statefulSet, int replicas, CancellationToken ct);

    Task<CorePodStatus> GetPodAsync(string ns, string podName, CancellationToken ct);

    Task<string?> EnsureCoreServiceAsync(string ns, string podName, int port,
        ValbeLia.Models.CoreExposure exposure, CancellationToken ct);

    Task DeleteCoreServiceAsync(string ns, string podName, CancellationToken ct);

    Task<bool> HoldLeaseAsync(string ns, string lease, string holder, TimeSpan duration, CancellationToken ct);
}
