using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

//Modelling a single set of audio recording configuration for a Mesh Receiver (Client) Application
public class AudioRecordingModel
{
    /// <summary>
    /// One recording configuration within an instance's network configuration.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Required, but the model has no unique index on it, so uniqueness is not enforced here.
    /// </summary>
    [Required]
    public required long RecordingId { get; set; } //This should be unique, we get this from ApplicationAware

    [Required]
    [MaxLength(500)]
    public required string FilePath { get; set; }
    [Required]
    public required int NumberOfChannels { get; set; }
    [Required]
    public required int SampleRate { get; set; }
    [Required]
    public required int Format { get; set; }
    [Required]
    [MaxLength(200)]
    public required string RecordingName { get; set; }
    [Required]
    [System.ComponentModel.DefaultValue(false)]
    public required bool AutoStart { get; set; } = false;
    /// <summary>
    /// 0 is the default for the duration, size and split limits. The model accepts negative values.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(0)]
    public required long MaxDurationSeconds { get; set; } = 0;
    [Required]
    [System.ComponentModel.DefaultValue(0)]
    public required long MaxFileSizeBytes { get; set; } = 0;
    //File settings
    [Required]
    [System.ComponentModel.DefaultValue(false)]
    public required bool SplitFiles { get; set; } = false;
    /// <summary>
    /// Only meaningful alongside SplitFiles. The model does not enforce that pairing.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(0)]
    public required long SplitDurationSeconds { get; set; } = 0;
    [Required]
    [System.ComponentModel.DefaultValue(false)]
    public required bool StartImmediately { get; set; } = false;
    /// <summary>
    /// Not required. Missing values default to true.
    /// </summary>
    public bool Enabled { get; set; } = true;
    //Do we want to write a time reference to the Audio Recording file. eg bext or iXML chunk 
    public bool WriteTimeReference { get; set; } = false;
    /// <summary>
    /// The foreign key to the owning instance network configuration.
    /// </summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    /// <summary>
    /// Master switch controlling whether the Core mixes the recording with
    /// PLC-synthesized audio in place of gap-zeroed segments. Defaulted to
    /// false so every existing recording row keeps its previous behaviour
    /// (zero-fill on PLC) when the new column lands.
    /// </summary>
    public bool PlcEnabled { get; set; } = false;
    /// <summary>
    /// Defaults below match AudioRecordingPlcSettings in the Core:
    /// 4 lost packets to start fading, 8 received packets to finish the
    /// restore, 20 ms crossfade. Exposed on the model so the admin and
    /// any future consumer do not hard-code their own defaults.
    /// </summary>
    public int PlcFadeAfterLostPackets { get; set; } = 4;
    /// <summary>
    /// These defaults of 8 packets and 20 ms pair with PlcFadeAfterLostPackets = 4. There is no
    /// range check, so zero or negative values are stored as given.
    /// </summary>
    public int PlcRestoreAfterPackets { get; set; } = 8;
    /// <summary>
    /// The PlcLtcChannel below has no initializer, so it starts at 0, the first channel, not at -1
    /// (auto).
    /// </summary>
    public int PlcFadeMilliseconds { get; set; } = 20;
    /// <summary>
    /// Independent conceal-in-place speech substitution engine for REC2
    /// recordings. DEFAULT FALSE (master plan: additive and behaviour-linear
    /// until configured) — every existing plcEnabled=false recording keeps its
    /// exact legacy zero-fill / envelope contract. When true the Core disables
    /// the legacy envelope and conceals the last complete cadence-verified
    /// source packet in place (adaptive 10-100 ms substitution, pitch-safe
    /// 20 ms OLA re-origination for re-timing, genre/music guard forcing
    /// silence, smooth handoff on complete packets or crossfaded silence on
    /// escalation — never abrupt). Per-recording durable, not a global flag.
    /// </summary>
    public bool PlcLtcEnabled { get; set; } = false;
    /// <summary>
    /// Optional explicit mono LTC source channel (0-based index into the
    /// recording's source->recorded-channel associations). -1 =
    /// auto-select the recording's first/primary source association — the
    /// durable equivalent of the LTC-playback composite's "exactly one LTC
    /// source ref drives speech substitution" rule. A channel without an
    /// LTC-shaped live run contributes silence (never substituted).
    /// </summary>
    public int PlcLtcChannel { get; set; }
    /// <summary>
    /// One entry per stereo/mono-matrix output channel of the recording (per-entity first, then
    /// per-channel): which mesh audio entity contributes to that output slot, and how loud. A
    /// multi-source mix is expressed by several entries sharing the same
    /// RecordingChannelIndex (one per source contribution). SetRecordingConfig /
    /// SetRecordingConfigForInstance replace this set wholesale; RecordingConfigList returns it
    /// alongside the model so the admin Audio Recording Config edit card can prefill the grid.
    /// ConfiguredChannelCount is the separately PERSISTED operator/Admin contract (authoritative
    /// once set, supports retaining the full stereo contract when one side drops offline);
    /// live provider/interface arrivals remain display/bootstrap aids only.
    /// </summary>
    public ICollection<AudioRecordingSourceChannelAssociationModel> SourceChannelAssociations { get; set; }
}
