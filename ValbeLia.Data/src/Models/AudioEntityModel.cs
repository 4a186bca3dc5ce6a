/*
 * Describes one addressable audio entity in an audio network configuration, identified by session,
 * entity type, channel index and direction, and linked to any panel keys that use it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models {

	// Identifies an audio entity within an audio network.
	// Unique per (audio network, session, entity type, channel index, audio direction).
    [Index(nameof(AtherInstanceAudioNetworkConfigurationModelId), nameof(SessionId), nameof(EntityType), nameof(ChannelIndex), nameof(AudioDirection), IsUnique = true)]
	public class AudioEntityModel
	{
		/// <summary>
		/// The database assigns Id on insert, so unlike most models here it is not a required
		/// member.
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[JsonRequired]
		public long? Id { get; set; }

		[Required]
		public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

		[Required]
		[MaxLength(200)]
		public required string Label { get; set; }

		[JsonRequired]
		public EntityType EntityType { get; set; }

		[JsonRequired]
		public uint SessionId { get; set; }

		[JsonRequired]
		public uint ChannelIndex { get; set; }

		public ICollection<PanelKeyAudioEntityModel>? AssociatedPanelKeys { get; set; }

		/// <summary>
		/// Not stored in the database; the value lives only on the object in memory.
		/// </summary>
		[NotMapped]
		public bool OwnerDisabled { get; set; }

		/// <summary>
		/// As a required member it must be set in every object initializer, which replaces the
		/// Unassigned default.
		/// </summary>
		[Required]
		public required AudioDirection AudioDirection { get; set; } = AudioDirection.Unassigned;
	}
}
