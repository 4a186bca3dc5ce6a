/*
 * Describes cluster autoscaling for the web API: a policy with defaults, the state of each core, a
 * history of scale operations, and a cluster view that bundles them. AutoscaleClusterDto is the
 * aggregate, holding one policy plus lists of cores and operations; the other types are its parts.
 * Enum properties are written to JSON by member name.
 */
using System.Text.Json.Serialization;
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AutoscalePolicyDto
{
    public long ClusterId { get; set; }
    public bool Enabled { get; set; }
    /// <summary>
    /// These defaults apply when a client leaves a field out: 60 percent thresholds, a 5 second
    /// sustain, a 180 second cooldown, and 1 to 5 replicas.
    /// </summary>
    public int CpuThresholdPercent { get; set; } = 60;
    public int MemoryThresholdPercent { get; set; } = 60;
    public int SustainSeconds { get; set; } = 5;
    public int CooldownSeconds { get; set; } = 180;
    public int MinReplicas { get; set; } = 1;
    public int MaxReplicas { get; set; } = 5;

    /// <summary>
    /// Serialized as the CoreExposure member name instead of its number, so JSON clients read and
    /// send names.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public CoreExposure Exposure { get; set; }

    public string? PublicHost { get; set; }
    public string Namespace { get; set; } = "ather";
    public string StatefulSetName { get; set; } = "athercore";
    public string HeadlessServiceName { get; set; } = "athercore-hl";
    public int GrpcPort { get; set; } = 50051;
    public int WebPortBase { get; set; } = 30443;
    /// <summary>
    /// Annotations and load balancer class for each core's own Service; see CoreServiceTemplate.
    /// </summary>
    public Dictionary<string, string> ServiceAnnotations { get; set; } = new();
    public string? LoadBalancerClass { get; set; }
    public Dictionary<string, int> NewCoreLicence { get; set; } = new();
}

public class AutoscaleCoreDto
{
    public long InstanceId { get; set; }
    /// <summary>
    /// Ordinal and the metrics below are nullable, so JSON can carry null instead of a zero.
    /// </summary>
    public int? Ordinal { get; set; }
    public string Name { get; set; } = "";
    public double? Cpu { get; set; }
    public double? Memory { get; set; }
    public int? Connections { get; set; }
    public bool Accepting { get; set; }
    public bool Busy { get; set; }
    public bool Reporting { get; set; }
    public string? PublicUrl { get; set; }
}

public class ScaleOperationDto
{
    public long Id { get; set; }

    /// <summary>
    /// Written as the ScaleStep member name rather than its number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ScaleStep Step { get; set; }

    public string PodName { get; set; } = "";
    public string? Reason { get; set; }
    public string? Error { get; set; }
    public DateTimeOffset StartedAt { get; set; }
    public DateTimeOffset? FinishedAt { get; set; }
}

public class AutoscaleClusterDto
{
    /// <summary>
    /// The required modifier makes every object initializer set Policy; the two lists default to
    /// empty.
    /// </summary>
    public required AutoscalePolicyDto Policy { get; set; }
    public bool KubernetesAvailable { get; set; }
    public bool Leader { get; set; }
    public bool Provisioning { get; set; }
    public string? Reason { get; set; }
    public DateTimeOffset? LastScaleAt { get; set; }
    public List<AutoscaleCoreDto> Cores { get; set; } = new();
    public List<ScaleOperationDto> Operations { get; set; } = new();
}
