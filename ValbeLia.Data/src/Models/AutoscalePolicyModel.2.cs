using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// How Core pods are exposed outside the cluster.
/// </summary>
public enum CoreExposure
{
    NodePort,
    LoadBalancer,
}

/// <summary>
/// Steps of a scale operation in order, ending in Complete or Failed.
/// </summary>
public enum ScaleStep
{
    CreatingStatefulSet,
    EnrollingNode,
    WaitingForReady,
    RedistributingPanels,
    Complete,
    Failed,
}

/// <summary>
/// Autoscale settings for one intramesh cluster. Scaling is off until Enabled is set.
/// </summary>
public class AutoscalePolicyModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long IntrameshClusterModelId { get; set; }

    public bool Enabled { get; set; } = false;

    /// <summary>
    /// Percent thresholds default to 60. The model does not bound them to 0-100.
    /// </summary>
    public int CpuThresholdPercent { get; set; } = 60;
    public int MemoryThresholdPercent { get; set; } = 60;
    /// <summary>
    /// A breach must last SustainSeconds (5) before acting. CooldownSeconds (180) then spaces out
    /// the next action.
    /// </summary>
    public int SustainSeconds { get; set; } = 5;
    public int CooldownSeconds { get; set; } = 180;

    // Minimum 1: a StatefulSet with 0 replicas terminates every pod, which
    // tears down gRPC mesh registrations (triggers a 10-second
    // slave-recovery loop per orphaned Ather on every master) and removes
    // the per-core cash sync. Never let scale-down cross that line,
    // whether driven by autoscale zero_score, a manual nudge, or the
    // admin's own config.
    public int MinReplicas { get; set; } = 1;
    /// <summary>
    /// Nothing checks that MinReplicas is at most MaxReplicas, or that MinReplicas is at least 1.
    /// </summary>
    public int MaxReplicas { get; set; } = 5;

    /// <summary>
    /// 63 characters is the Kubernetes limit for a DNS label, which namespaces and resource names
    /// must follow.
    /// </summary>
    [MaxLength(63)]
    public string Namespace { get; set; } = "ather";

    [MaxLength(63)]
    public string StatefulSetName { get; set; } = "athercore";

    [MaxLength(63)]
    public string HeadlessServiceName { get; set; } = "athercore-hl";

    public CoreExposure Exposure { get; set; } = CoreExposure.NodePort;

    /// <summary>
    /// 50051 matches the instance RpcPort and GrpcUri defaults.
    /// </summary>
    public int GrpcPort { get; set; } = 50051;

    public int WebPortBase { get; set; } = 30443;

    /// <summary>
    /// 253 characters is the maximum length of a DNS host name. Null leaves no public host set.
    /// </summary>
    [MaxLength(253)]
    public string? PublicHost { get; set; }

    [MaxLength(1000)]
    public string? NewCoreLicence { get; set; }

    /// <summary>
    /// The default is taken at construction in UTC, so it records object creation, not the last
    /// save, unless updated.
    /// </summary>
    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

    [JsonIgnore]
    public IntrameshClusterModel? Cluster { get; set; }
}

/// <summary>
/// One step record of a scale run, ordered by Ordinal within the run.
/// </summary>
public class ScaleOperationModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    // Optional FK to the cluster that triggered this step (mesh init,
    // nudge, autoscale). With the singleton gone (Apply is now re-apply),
    // this carries the cluster id so the WS broadcast adapter can key its
    // ConcurrentDictionary by cluster and the UI can scope its dedupe
    // map without falling through a coincidence. 0 means "no cluster
    // context" (rare - boot, NewCoreLicence inserts, etc.) and the publisher
    // only broadcasts operations with a non-zero value.
    public long IntrameshClusterModelId { get; set; }

    /// <summary>
    /// The position of this step within its operation, so the steps can be shown in sequence.
    /// </summary>
    public int Ordinal { get; set; }

    public ScaleStep Step { get; set; }

    [MaxLength(253)]
    public string PodName { get; set; } = "";

    public long? AtherInstanceModelId { get; set; }

    [MaxLength(500)]
    public string? Reason { get; set; }

    [MaxLength(1000)]
    public string? Error { get; set; }

    /// <summary>
    /// Both stamps default to construction time in UTC. FinishedAt stays null while the step runs.
    /// </summary>
    public DateTimeOffset StartedAt { get; set; } = DateTimeOffset.UtcNow;

    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

    public DateTimeOffset? FinishedAt { get; set; }
}
