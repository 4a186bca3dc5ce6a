using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models {
	public class AutoscalePolicyModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		[Required]
		public required long IntrameshClusterModelId { get; set; }

		/// <summary>
		/// Off unless set, so a new policy starts disabled.
		/// </summary>
		public bool Enabled { get; set; } = false;

		public int CpuThresholdPercent { get; set; } = 60;

		public int MemoryThresholdPercent { get; set; } = 60;

		public int SustainSeconds { get; set; } = 5;

		public int CooldownSeconds { get; set; } = 180;

		/// <summary>
		/// Nothing in this class keeps MinReplicas at or below MaxReplicas.
		/// </summary>
		public int MinReplicas { get; set; } = 1;

		public int MaxReplicas { get; set; } = 5;

		/// <summary>
		/// 63 matches the Kubernetes DNS-label limit for namespace and Service names.
		/// </summary>
		[MaxLength(63)]
		public string Namespace { get; set; } = "ather";

		[MaxLength(63)]
		public string StatefulSetName { get; set; } = "athercore";

		[MaxLength(63)]
		public string HeadlessServiceName { get; set; } = "athercore-hl";

		public int GrpcPort { get; set; } = 50051;

		public int WebPortBase { get; set; } = 30443;

		/// <summary>
		/// How core pods are exposed.
		/// </summary>
		public CoreExposure Exposure { get; set; }

		/// <summary>External host published on LoadBalancer pods (optional).</summary>
		[MaxLength(253)]
		public string? PublicHost { get; set; }

		/// <summary>JSON object of annotations on each per-pod LoadBalancer Service (optional).</summary>
		[MaxLength(4000)]
		public string? ServiceAnnotations { get; set; }

		/// <summary>
		/// External load-balancer class stamped on each per-pod LoadBalancer
		/// Service (optional, null = none).
		/// </summary>
		[MaxLength(253)]
		public string? LoadBalancerClass { get; set; }

		/// <summary>
		/// The registration licence applied to newly added cores.
		/// </summary>
		[MaxLength(1000)]
		public string? NewCoreLicence { get; set; }

		/// <summary>
		/// Stamped in UTC at construction; nothing here refreshes it when other fields change.
		/// </summary>
		public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

		/// <summary>
		/// Kept out of JSON so the policy does not serialize its cluster.
		/// </summary>
		[JsonIgnore]
		public IntrameshClusterModel? Cluster { get; set; }
	}
}
