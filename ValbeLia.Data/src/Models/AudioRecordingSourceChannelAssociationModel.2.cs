using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// One entry per output channel of a recording (per-entity first, then
/// per-channel): which mesh audio entity contributes to that output slot / stereo or
/// mono-matrix lane, and how loud.
/// Carries an explicit <c>AudioRecordingModel.Id</c> FK rather than relying
/// on EF Core's shadow-FK discovery because the existing codebase style
/// uses nullable-int navigation pointers (LoudnessCompliance etc.), which
/// the shadow-FK convention does not auto-discover.
/// </summary>
public class AudioRecordingSourceChannelAssociationModel
{
    /// <summary>
    /// One source contribution to one recording output slot. Several rows sharing a
    /// RecordingChannelIndex sum into that slot.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [JsonRequired]
    public long? Id { get; set; }

    /// <summary>
    /// Carries both [Required] and [JsonRequired], so a payload without the recording id is
    /// rejected before database validation.
    /// </summary>
    [Required]
    [JsonRequired]
    public long AudioRecordingModelId { get; set; }
    /// <summary>
    /// The explicit ForeignKey ties this navigation to AudioRecordingModelId instead of a
    /// convention-generated shadow key.
    /// </summary>
    [ForeignKey(nameof(AudioRecordingModelId))]
    public AudioRecordingModel AudioRecording { get; set; } = null!;

    /// <summary>
    /// FK to the mesh audio entity contributing to this output
    /// slot / stereo-or-mono-matrix lane.
    /// </summary>
    [Required]
    [JsonRequired]
    public long SourceAudioEntityModelId { get; set; }
    /// <summary>
    /// Each row points at a single source entity. Mixing two entities into one slot takes two rows.
    /// </summary>
    [ForeignKey(nameof(SourceAudioEntityModelId))]
    public AudioEntityModel SourceAudioEntity { get; set; } = null!;

    //Position of this association inside AudioRecordingModel.SourceChannelAssociations; stereo
    // and mono-matrix recordings use the same last-write-wins (per-entity first, then per-channel) ordering.
    [Required]
    public required int RecordingChannelIndex { get; set; }

    //Relative gain applied to this contribution before summing into the output slot / stereo-or-mono-matrix lane.
    //0 dB = unity; multi-source mixes leave headroom via negative gain values.
    [Required]
    [GainDb]
    public required float Gain { get; set; }
}
