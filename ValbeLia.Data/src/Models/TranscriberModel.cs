using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    // -----------------------------------------------------------------------
    // Transcriber
    // -----------------------------------------------------------------------

    public class TranscriberModel
    {
        /// <summary>
        /// The database assigns the value on insert. JsonRequired makes the property mandatory in
        /// incoming JSON, but null is accepted for a row not yet saved.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        /// <summary>
        /// The required keyword forces every initializer to set this. [Required] never fails on a
        /// non-nullable long, so 0 still passes validation.
        /// </summary>
        [Required]
        public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// Accepts 1 through 4,294,967,295 (2^32 − 1), so 0 is rejected. A long is needed because
        /// the top of the range exceeds int.MaxValue.
        /// </summary>
        [Range(1, 4_294_967_295L)]
        public required long SessionId { get; set; }

        [Required]
        [MaxLength(100)]
        public required string Name { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>Empty selects the loaded/default model slot.</summary>
        [MaxLength(100)]
        public string ModelId { get; set; } = string.Empty;

        /// <summary>Normalised two-letter language hint; empty = auto-detect.</summary>
        [MaxLength(16)]
        public string Language { get; set; } = string.Empty;

        // ---- Source ----
        /// <summary>
        /// The id of an existing AudioEntity in Ather to source audio from — a
        /// participant, a webcam, a PartyLine, anything.
        /// </summary>
        public long? SourceAudioEntityModelId { get; set; }

        /// <summary>
        /// Null whenever SourceAudioEntityModelId is null or the entity was not loaded; null! only
        /// silences the nullable warning. Kept out of JSON so only the id is exchanged.
        /// </summary>
        [ForeignKey(nameof(SourceAudioEntityModelId))]
        [JsonIgnore]
        [Microsoft.AspNetCore.Mvc.ModelBinding.Validation.ValidateNever]
        public AudioEntityModel SourceAudioEntity { get; set; } = null!;

        // ---- Privacy / VAD ----
        public bool VadEnabled { get; set; } = true;
        /// <summary>0.05-0.95 Sherpa-ONNX speech probability threshold.</summary>
        public float VadThreshold { get; set; }
        /// <summary>
        /// These VAD timings have no initializer, so a new row holds 0 until they are set.
        /// </summary>
        public int VadMinSilenceMs { get; set; }
        public int VadMinSpeechMs { get; set; }
        /// <summary>Long-utterance cap; 0 = no forced split.</summary>
        public int VadMaxSegmentMs { get; set; }
        public int VadPaddingMs { get; set; }

        // ---- Engine / decoder ----
        public int Engine { get; set; }
        /// <summary>
        /// Capped at 100 characters like ModelId, and empty by default.
        /// </summary>
        [MaxLength(100)]
        public string SpotterModelId { get; set; } = string.Empty;
        /// <summary>
        /// Threads, BeamSize and HotwordBoost all start at 0 when not set.
        /// </summary>
        public int Threads { get; set; }
        public int BeamSize { get; set; }
        public float HotwordBoost { get; set; }

        /// <summary>Normalised and serialised by Ather into the saved hotword file.</summary>
        public List<string> Hotwords { get; set; } = new();

        /// <summary>
        /// Capped at 1000 characters. EF Core also uses MaxLength when it shapes the column.
        /// </summary>
        [MaxLength(1000)]
        public string InitialPrompt { get; set; } = string.Empty;

        // ---- Keyword spotting ----
        /// <summary>Keywords configured for this session, one per phrase.</summary>
        public ICollection<TranscriberKeywordModel> Keywords { get; set; }
            = new List<TranscriberKeywordModel>();

        public int KeywordMode { get; set; } = 0;
        public bool KeywordMatchPartials { get; set; } = false;

        // ---- Output ----
        public float MinConfidence { get; set; }
        public bool PartialResults { get; set; }
        /// <summary>Emit decoder token timestamps while transcribing, without using word timestamps to segment.</summary>
        public bool WordTimestamps { get; set; } = false;
        public bool TranslateToEnglish { get; set; } = false;

        /// <summary>Optional local punctuation/capitalisation model identifier; empty disables model-backed punctuation.</summary>
        [MaxLength(100)]
        public string PunctuationModelId { get; set; } = string.Empty;

        // ---- Persistence ----
        public bool SaveToDisk { get; set; } = false;
        [MaxLength(200)]
        public string OutputDirectory { get; set; } = string.Empty;
        /// <summary>
        /// EF Core 8 stores a list of primitives like this in a single column as JSON text, as it
        /// does Hotwords.
        /// </summary>
        public List<int> FileFormats { get; set; } = new();
        public long SplitDurationSeconds { get; set; } = 0;
        public int RetentionDays { get; set; } = 0;
        /// <summary>
        /// A long, so a cap above int.MaxValue bytes (2,147,483,647, just under 2 GiB) can be
        /// stored.
        /// </summary>
        public long MaxTotalBytes { get; set; } = 0;
        public bool IncludePartialsInFiles { get; set; } = false;

        // ---- Lifecycle ----
        public bool AutoStart { get; set; } = true;
    }

    /// <summary>One keyword/key phrase for a transcriber session.</summary>
    public class TranscriberKeywordModel
    {
        /// <summary>
        /// Database-generated like the parent's Id, but without JsonRequired, so incoming JSON may
        /// leave it out.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long? Id { get; set; }

        /// <summary>
        /// Not serialised. EF Core fills it when the keyword is saved through a transcriber's
        /// Keywords collection.
        /// </summary>
        [JsonIgnore]
        public long TranscriberModelId { get; set; }

        /// <summary>
        /// Kept out of JSON so a transcriber's keywords do not point back to it and form a
        /// reference cycle.
        /// </summary>
        [ForeignKey(nameof(TranscriberModelId))]
        [JsonIgnore]
        [Microsoft.AspNetCore.Mvc.ModelBinding.Validation.ValidateNever]
        public TranscriberModel Transcriber { get; set; } = null!;

        /// <summary>
        /// Required and capped at 100 characters; an empty or whitespace-only phrase fails
        /// validation.
        /// </summary>
        [Required]
        [MaxLength(100)]
        public required string Phrase { get; set; }

        /// <summary>Suppress this keyword if it re-fires inside this many milliseconds of a previous firing (anti-dither). 0 = use the session default.</summary>
        public int DebounceMs { get; set; } = 0;

        /// <summary>Match sensitivity 0.0-1.0 - higher fires more readily (more false positives), lower demands a closer match.</summary>
        public float Sensitivity { get; set; } = 0.5f;

        public int MaxEditDistance { get; set; } = 0;
    }

    // -----------------------------------------------------------------------
    // TURN Server
    // -----------------------------------------------------------------------

    /// <summary>
    /// Operator-configured settings for Ather's built-in TURN server — the only way to turn it on/off or change its listening address,
    /// deliberately kept separate from general application settings, which are scoped to a
    /// single panel instance (Guideline 14.2). Guideline 11.5 (TURN Server Settings).
    /// </summary>
    public class TurnServerSettingsModel
    {
        /// <summary>
        /// Singleton row holder.
        /// There is always exactly one row per <see cref="TurnServerSettingsModel"/>.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>Whether the TURN server is enabled at all. Guideline 11.5.</summary>
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// Sent to WebRTC TURN clients as the ICE Server URL.
        /// </summary>
        [MaxLength(100)]
        public string? ListeningAddress { get; set; }

        /// <summary>Optional public/advertised name or IP for clients outside the local network.</summary>
        [MaxLength(255)]
        public string? ExternalAddress { get; set; }

        /// <summary>STUN/TURN UDP listening port.</summary>
        public int ListenPort { get; set; } = 3478;

        /// <summary>STUN/TURN TLS/DTLS listening port.</summary>
        public int? TlsPort { get; set; } = 5349;

        /// <summary>First UDP port reserved for TURN relay allocations.</summary>
        public int RelayPortMin { get; set; } = 49160;

        /// <summary>Last UDP port reserved for TURN relay allocations.</summary>
        public int RelayPortMax { get; set; } = 49260;

        /// <summary>TURN authorization realm used by the built-in TURN service.</summary>
        [MaxLength(100)]
        public string Realm { get; set; } = "ather";

        /// <summary>Allows relaying to private/non-loopback TURN clients.</summary>
        public bool AllowPrivatePeers { get; set; } = true;

        /// <summary>Maximum relay bandwidth per TURN user/allocation, in Kbps. 0 = unlimited.</summary>
        public int MaxBandwidthKbps { get; set; } = 0;

        /// <summary>
        /// Kept out of JSON so serialising these settings never emits the secret. Capped at 200
        /// characters.
        /// </summary>
        [MaxLength(200)]
        [JsonIgnore]
        public string? AuthSecret { get; set; }

        /// <summary>When the current auth secret was generated/rotated. Used to support graceful secret rollover. 0 = unknown/pre-rotation data.</summary>
        public long AuthSecretCreatedUnixMs { get; set; } = 0;
    }

    // -----------------------------------------------------------------------
    // Video / Video Stream Provisioning
    // -----------------------------------------------------------------------

    /// <summary>
    /// An inbound video stream received by Ather. Guideline 1.3.
    /// </summary>
    public class VideoInboundStreamModel
    {
        /// <summary>
        /// required and JsonRequired both demand the property, but null is allowed for a row the
        /// database has not numbered yet.
        /// </summary>
        [JsonRequired] public required long? Id { get; set; }
        /// <summary>
        /// The required keyword enforces these two ids at construction. [Required] on a long never
        /// fails, so 0 passes validation.
        /// </summary>
        [Required] public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
        [Required] public required long SessionId { get; set; }
        /// <summary>
        /// The string.Empty initializer is always replaced, because required forces callers to set
        /// the name. [Required] rejects empty or whitespace-only values.
        /// </summary>
        [Required] [MaxLength(100)] public required string StreamName { get; set; } = string.Empty;
        /// <summary>The remote sender's address.</summary>
        [Required] [MaxLength(100)] public required string RemoteAddress { get; set; } = string.Empty;
        [Required] public required int RemoteAddressPort { get; set; }
        /// <summary>Source IPv4 address for source-specific multicast (IGMPv3), or empty for ASM. Empty = no SSM filtering. Guideline 2, session 2.</summary>
        [MaxLength(45)] public string MulticastSenderIp { get; set; }
        /// <summary>The local network interface to receive the stream on, by IPv4 address, or empty for the OS default route. Guideline 20.</summary>
        [MaxLength(100)] public string DestinationInterfaceAddress { get; set; } = string.Empty;
        /// <summary>Codec actually received on the wire: "Vc2" or "H264". Guideline 5.</summary>
        [Required] [MaxLength(20)] public required string Codec { get; set; } = "Vc2";
        /// <summary>
        /// TransportProtocol and TcpRole have no initializer, so they are null unless set.
        /// </summary>
        [MaxLength(20)] public string TransportProtocol { get; set; }
        [MaxLength(20)] public string TcpRole { get; set; }
        /// <summary>
        /// Written and read through RedactedSrtJsonConverter rather than as a plain string.
        /// </summary>
        [JsonConverter(typeof(RedactedSrtJsonConverter))]
        [MaxLength(2000)] public string SrtSettingsJson { get; set; }
        /// <summary>
        /// Written and read through RedactedSecurityJsonConverter rather than as a plain string. Up
        /// to 4000 characters are stored.
        /// </summary>
        [JsonConverter(typeof(RedactedSecurityJsonConverter))]
        [MaxLength(4000)] public string SecurityJson { get; set; }
        /// <summary>Expected format (advertised/negotiated). 0 = unspecified.</summary>
        public int Width { get; set; } = 0;
        /// <summary>
        /// 0 means unspecified here too.
        /// </summary>
        public int Height { get; set; } = 0;
        /// <summary>Frame rate as rational.</summary>
        public int FpsNum { get; set; } = 0;
        /// <summary>
        /// Defaults to 1, so an unset rate is 0/1 and never divides by zero. For example,
        /// 30000/1001 gives about 29.97 fps.
        /// </summary>
        public int FpsDen { get; set; } = 1;
        /// <summary>"YCbCr422", "RGB", etc. DSCP/RTP payloads normally carry YCbCr422.</summary>
        [MaxLength(20)] public string Sampling { get; set; } = "YCbCr422";
        public int BitDepth { get; set; } = 10;
        /// <summary>"BT709" or "BT2020". Default BT709 (SMPTE 2110 non-HDR default). Guideline 6.</summary>
        [MaxLength(20)] public string Colorimetry { get; set; } = "BT709";
        /// <summary>Receive payload type. 0 = caller default.</summary>
        public int PayloadType { get; set; } = 0;
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// No initializer, so 0 until the provisioning time is recorded.
        /// </summary>
        public long ProvisionedAt { get; set; }
    }

    /// <summary>
    /// An outbound video stream Ather transmits — one of Ather's one-to-many
    /// outputs. Guideline 1.4. Guidelines 5, 9, 10.
    /// </summary>
    public class VideoOutboundStreamModel
    {
        [JsonRequired] public required long? Id { get; set; }
        [Required] public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
        [Required] public required long SessionId { get; set; }
        [Required] [MaxLength(100)] public required string StreamName { get; set; } = string.Empty;
        /// <summary>Video codec: "Vc2" or "H264". Guidelines 5, 9.</summary>
        [Required] [MaxLength(20)] public required string Codec { get; set; } = "H264";
        /// <summary>
        /// Width, Height and the FpsNum/FpsDen rational default as on the inbound stream: 0 is
        /// unspecified and the denominator is 1.
        /// </summary>
        public int Width { get; set; } = 0;
        public int Height { get; set; } = 0;
        public int FpsNum { get; set; } = 0;
        public int FpsDen { get; set; } = 1;
        /// <summary>"YCbCr422" — DSCP/RTP payloads normally carry YCbCr422 (Guideline 10).</summary>
        [MaxLength(20)] public string Sampling { get; set; } = "YCbCr422";
        public int BitDepth { get; set; } = 10;
        /// <summary>"BT709" or "BT2020" for HDR (programme optional).</summary>
        [MaxLength(20)] public string Colorimetry { get; set; } = "BT709";
        /// <summary>
        /// BitrateKbps, Gop and PayloadType default to 0.
        /// </summary>
        public int BitrateKbps { get; set; } = 0;
        /// <summary>GOP length in frames, for inter-frame codecs only. Ignored for others.</summary>
        public int Gop { get; set; } = 0;
        public int PayloadType { get; set; } = 0;
        public bool Enabled { get; set; } = true;
        /// <summary>Either "InboundStream" (video mixer output) or "Files" (MXF file playback) — expanded in 1.12/1.14.</summary>
        [MaxLength(20)] public string SourceKind { get; set; } = "InboundStream";
        /// <summary>Session id of the source VideoInboundStreamModel row when SourceKind = "InboundStream". Guideline 4.3.</summary>
        public long SourceSessionId { get; set; } = 0;
        public long ProvisionedAt { get; set; }
        /// <summary>
        /// No initializer, so null until assigned or loaded. Code building a new stream must create
        /// the collection.
        /// </summary>
        public ICollection<VideoOutboundDestinationModel>? DestinationAddresses { get; set; }
    }

    /// <summary>
    /// One unicast destination for a <see cref="VideoOutboundStreamModel"/>. Guideline 1.6.
    /// </summary>
    public class VideoOutboundDestinationModel
    {
        [JsonRequired] public required long? Id { get; set; }
        [Required] public required long VideoOutboundStreamModelId { get; set; }
        [Required] [MaxLength(100)] public required string IpAddress { get; set; } = string.Empty;
        [Required] public required int Port { get; set; }
        [MaxLength(100)] public string InterfaceAddress { get; set; } = string.Empty;
        /// <summary>
        /// Null unless set. The SRT and security JSON below go through the same converters as on
        /// the inbound stream.
        /// </summary>
        [MaxLength(20)] public string TransportProtocol { get; set; }
        [MaxLength(20)] public string TcpRole { get; set; }
        [JsonConverter(typeof(RedactedSrtJsonConverter))]
        [MaxLength(2000)] public string SrtSettingsJson { get; set; }
        [JsonConverter(typeof(RedactedSecurityJsonConverter))]
        [MaxLength(4000)] public string SecurityJson { get; set; }

        /// <summary>
        /// Kept out of JSON so the stream's DestinationAddresses do not lead back to the stream in
        /// a cycle.
        /// </summary>
        [JsonIgnore] public VideoOutboundStreamModel? VideoOutboundStream { get; set; }
    }

    /// <summary>
    /// One MXF file for video playback, read from a configured directory and transmitted
    /// as if it were live input. Optionally loops (<see cref="Repeat"/>) or
    /// auto-starts (<see cref="AutoPlay"/>). Guideline 1.14.
    /// </summary>
    public class VideoFileModel
    {
        [JsonRequired] public required long? Id { get; set; }
        [Required] public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
        [Required] public required long SessionId { get; set; }
        [Required] [MaxLength(100)] public required string StreamName { get; set; } = string.Empty;
        /// <summary>Filename only — resolved against Ather's configured video-file directory on every play (never absolute).</summary>
        [Required] [MaxLength(120)] public required string FileName { get; set; } = string.Empty;
        /// <summary>
        /// A new file loops and plays on its own unless these are turned off.
        /// </summary>
        public bool Repeat { get; set; } = true;
        public bool AutoPlay { get; set; } = true;
        /// <summary>Video codec to transmit the file as: "Vc2" or "H264". Guidelines 5, 9.</summary>
        [MaxLength(20)] public string SendCodec { get; set; }
        /// <summary>
        /// Format fields default as on the outbound stream: 0 is unspecified, FpsDen is 1, and the
        /// file is 10-bit BT709 YCbCr422.
        /// </summary>
        public int Width { get; set; } = 0;
        public int Height { get; set; } = 0;
        public int FpsNum { get; set; } = 0;
        public int FpsDen { get; set; } = 1;
        [MaxLength(20)] public string Sampling { get; set; } = "YCbCr422";
        public int BitDepth { get; set; } = 10;
        [MaxLength(20)] public string Colorimetry { get; set; } = "BT709";
        public int BitrateKbps { get; set; } = 0;
        public int Gop { get; set; } = 0;
        public int PayloadType { get; set; } = 0;
        public bool Enabled { get; set; } = true;
        public long ProvisionedAt { get; set; }
        /// <summary>
        /// No initializer, so null until assigned or loaded.
        /// </summary>
        public ICollection<VideoFileDestinationModel>? DestinationAddresses { get; set; }
    }

    /// <summary>
    /// One unicast destination for a <see cref="VideoFileModel"/>. Guideline 1.6.
    /// </summary>
    public class VideoFileDestinationModel
    {
        [JsonRequired] public required long? Id { get; set; }
        [Required] public required long VideoFileModelId { get; set; }
        [Required] [MaxLength(100)] public required string IpAddress { get; set; } = string.Empty;
        [Required] public required int Port { get; set; }
        [MaxLength(100)] public string InterfaceAddress { get; set; } = string.Empty;
        [MaxLength(20)] public string TransportProtocol { get; set; }
        [MaxLength(20)] public string TcpRole { get; set; }
        [JsonConverter(typeof(RedactedSrtJsonConverter))]
        [MaxLength(2000)] public string SrtSettingsJson { get; set; }
        [JsonConverter(typeof(RedactedSecurityJsonConverter))]
        [MaxLength(4000)] public string SecurityJson { get; set; }

        /// <summary>
        /// Kept out of JSON to avoid a cycle through the file's DestinationAddresses.
        /// </summary>
        [JsonIgnore] public VideoFileModel? VideoFile { get; set; }
    }

    /// <summary>
    /// A named video source backed by a locally enumerated capture device, taking part
    /// in the webcam encode/transmit pipeline. Guideline 1.16, 21.
    /// </summary>
    public class WebcamModel
    {
        [JsonRequired] public required long? Id { get; set; }
        [Required] public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
        [Required] public required long SessionId { get; set; }
        /// <summary>
        /// [Required] rejects an empty name, so the string.Empty initializer never survives
        /// validation.
        /// </summary>
        [Required] [MaxLength(100)] public required string Name { get; set; } = string.Empty;
        /// <summary>
        /// The capture device's unique id, not its display name — two cameras can share a friendly name,
        /// but the id is unique and survives across discovery cycles.
        /// </summary>
        [MaxLength(512)] public string DeviceId { get; set; } = string.Empty;
        /// <summary>The device's human-readable name, as reported at discovery time.</summary>
        [MaxLength(200)] public string DeviceName { get; set; } = string.Empty;
        /// <summary>The preferred width/height/fps of the device; 0 until known.</summary>
        public int Width { get; set; } = 0;
        /// <summary>
        /// 0 until known, as the comment on Width says. FpsDen starts at 1, so 0/1 is a rate of 0.
        /// </summary>
        public int Height { get; set; } = 0;
        public int FpsNum { get; set; } = 0;
        public int FpsDen { get; set; } = 1;
        public bool Enabled { get; set; } = true;
        public long ProvisionedAt { get; set; }
    }

    /// <summary>
    /// A local video recording. Guideline 8.
    /// </summary>
    public class VideoRecordingModel
    {
        [JsonRequired] public required long? Id { get; set; }
        [Required] public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
        [Required] public required long SessionId { get; set; }
        [Required] [MaxLength(100)] public required string RecordingName { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        /// <summary>Either "InboundStream" (record one Ather video inbound stream) or "ProgrammeOutput" (record Ather's own aggregated programme video output). Guidelines 7.11, 8.</summary>
        [MaxLength(20)] public string SourceKind { get; set; } = "InboundStream";
        /// <summary>Session id of the source VideoInboundStreamModel row when SourceKind = "InboundStream". Guideline 4.3.</summary>
        public long SourceSessionId { get; set; } = 0;
        /// <summary>"Mkv" (Matroska/FFmpeg) or "Mp4". Guideline 8.</summary>
        [MaxLength(10)] public string Container { get; set; } = "Mkv";
        [MaxLength(20)] public string Codec { get; set; }
        public int Width { get; set; } = 0;
        public int Height { get; set; } = 0;
        public int FpsNum { get; set; } = 0;
        public int FpsDen { get; set; } = 1;
        public int BitrateKbps { get; set; } = 0;
        public int Gop { get; set; } = 0;
        /// <summary>
        /// Unlike a transcriber, a recording does not start on its own by default.
        /// </summary>
        public bool AutoStart { get; set; } = false;
        /// <summary>Split the recording into a new file once it reaches this many minutes long. 0 = no time-based split. Guideline 8.</summary>
        public int SplitMinutes { get; set; } = 60;
        /// <summary>Split the recording into a new file once it reaches this many megabytes. 0 = no size-based split. Guideline 8.</summary>
        public int SplitMegabytes { get; set; } = 0;
        public long ProvisionedAt { get; set; }
    }
}
