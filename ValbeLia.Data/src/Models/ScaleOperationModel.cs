/*
 * Records one scaling step for a pod of an intramesh cluster, with the pod name, its ordinal, the
 * current step, and any Ather instance, reason or error.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models {
	/// <summary>
	/// Persisted progress of a scale operation, surviving a restart.
	/// </summary>
	public class ScaleOperationModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		public long IntrameshClusterModelId { get; set; }

		[MaxLength(253)]
		public string PodName { get; set; } = "";

		public int Ordinal { get; set; }

		public ScaleStep Step { get; set; }

		public long? AtherInstanceModelId { get; set; }

		[MaxLength(500)]
		public string? Reason { get; set; }

		[MaxLength(1000)]
		public string? Error { get; set; }

		/// <summary>
		/// StartedAt and UpdatedAt default to the UTC time of construction, while FinishedAt stays
		/// null until it is set.
		/// </summary>
		public DateTimeOffset StartedAt { get; set; } = DateTimeOffset.UtcNow;

		public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

		public DateTimeOffset? FinishedAt { get; set; }
	}
}
