using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Many-to-many join between a <see cref="PartyLineModel"/> and an
/// <see cref="AudioEntityModel"/> representing a talk (published member) or
/// listen (subscribed member) association.
/// <para>
/// Stored as an explicit <c>PartyLineChannelAssociations</c> table (not an EF skip-nav) so the
/// per-(talk, listen)-pairing column <see cref="ListenDbLevel"/> can live here
/// rather than on a separate listen-join row. That gives the model the single <c>Id</c> PK
/// the repo pattern expects (<c>JsonRequired</c>) and lets listen-channel CRUD mirror the
/// talk-channel CRUD one-to-one.
/// </para>
/// <para>
/// Either talk or listen may be null (one-sided member). At least one must be non-null; this
/// is enforced by <c>PartyLineChannelAssociationConfigurator.ValidatePartyLineAssociation</c> at the API
/// boundary (Path 3). There is no <c>IsActive</c> column on this table: talk-vs-listen is
/// set-membership driven (a non-null talk FK row = the channel is published; a non-null
/// listen FK row = subscribed).
/// </para>
/// </summary>
public class PartyLineChannelAssociationModel
{
    /// <summary>
    /// Primary key; database-generated. Null for unsaved records.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity), JsonRequired]
    public long? Id { get; set; }

    /// <summary>FK to the parent party line.</summary>
    [Required]
    public required long PartyLineModelId { get; set; }

    /// <summary>Navigation to the parent party line.</summary>
    [ForeignKey(nameof(PartyLineModelId))]
    public PartyLineModel? PartyLine { get; set; }

    /// <summary>
    /// FK to the talk participant entity, or null for a listen-only member.
    /// </summary>
    public long? TalkAudioEntityModelId { get; set; }

    /// <summary>Navigation to the talk participant entity, or null for a listen-only member.</summary>
    [ForeignKey(nameof(TalkAudioEntityModelId))]
    public AudioEntityModel? TalkAudioEntity { get; set; }

    /// <summary>
    /// FK to the audio entity this member listens on, or null for a talk-only member.
    /// </summary>
    public long? ListenAudioEntityModelId { get; set; }

    /// <summary>Navigation to the listen subscriber entity, or null for a talk-only member.</summary>
    [ForeignKey(nameof(ListenAudioEntityModelId))]
    public AudioEntityModel? ListenAudioEntity { get; set; }

    /// <summary>
    /// Operator-configured listen level (dB) for this (talk, listen) pairing.
    /// Null means the configured default listen level is used.
    /// The talk/transmit side has no per-membership gain.
    /// </summary>
    [GainDb]
    public int? ListenDbLevel { get; set; }
}
