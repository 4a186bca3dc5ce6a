/*
 * Stores one transcriber and its keywords: a source audio entity, engine and model choices,
 * language and prompt, voice activity detection limits, decoding controls and file output
 * settings. Each TranscriberKeywordModel points back to its transcriber through
 * TranscriberModelId, and both navigations between them are left out of JSON. Lists and the
 * keyword collection start empty, so new objects can be filled without null checks.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class TranscriberModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// Range with uint.MaxValue uses the double overload, so validation accepts 1 through
        /// 4294967295; for example 0 and 4294967296 both fail.
        /// </summary>
        [Range(1, uint.MaxValue)]
        public required long SessionId { get; set; }

        [Required]
        [MaxLength(100)]
        public required string Name { get; set; }

        public long? SourceAudioEntityModelId { get; set; }
        /// <summary>
        /// Hidden from JSON, so serialized output carries only SourceAudioEntityModelId.
        /// </summary>
        [ForeignKey("SourceAudioEntityModelId")]
        [JsonIgnore]
        public AudioEntityModel? SourceAudioEntity { get; set; }

        public int Engine { get; set; }

        [MaxLength(100)]
        public string ModelId { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        public ICollection<TranscriberKeywordModel> Keywords { get; set; } = new List<TranscriberKeywordModel>();
        public bool AutoStart { get; set; } = true;
        public List<int> FileFormats { get; set; } = new List<int>();
        [MaxLength(200)]
        public string OutputDirectory { get; set; } = string.Empty;
        [MaxLength(16)]
        public string Language { get; set; } = string.Empty;
        public List<string> Hotwords { get; set; } = new List<string>();
        [MaxLength(1000)]
        public string InitialPrompt { get; set; } = string.Empty;
        public bool VadEnabled { get; set; } = true;

        // Engine-generic decoding controls
        public int Threads { get; set; }
        public int BeamSize { get; set; }
        public float HotwordBoost { get; set; }
        public float MinConfidence { get; set; } = 0.0f;
        public bool PartialResults { get; set; }
        public bool TranslateToEnglish { get; set; } = false;
        public bool WordTimestamps { get; set; } = false;

        [MaxLength(100)]
        public string SpotterModelId { get; set; } = string.Empty;

        [MaxLength(100)]
        public string PunctuationModelId { get; set; } = string.Empty;

        public float VadThreshold { get; set; }
        public int VadMinSilenceMs { get; set; }
        public int VadMinSpeechMs { get; set; }
        public int VadMaxSegmentMs { get; set; }
        public int VadPaddingMs { get; set; }

        public int KeywordMode { get; set; }
        public bool KeywordMatchPartials { get; set; } = false;

        public bool SaveToDisk { get; set; } = false;
        public long SplitDurationSeconds { get; set; }
        public int RetentionDays { get; set; }
        public long MaxTotalBytes { get; set; } = 0;
        public bool IncludePartialsInFiles { get; set; } = false;
    }

    public class TranscriberKeywordModel
    {
        /// <summary>
        /// Generated by the database and, unlike the other ids here, not JsonRequired, so keyword
        /// JSON may omit it.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long? Id { get; set; }

        /// <summary>
        /// Ignored in JSON in both directions, so a keyword read from JSON keeps 0 here until
        /// something else sets it.
        /// </summary>
        [JsonIgnore]
        public long TranscriberModelId { get; set; }
        [ForeignKey("TranscriberModelId")]
        [JsonIgnore]
        public TranscriberModel? Transcriber { get; set; }

        [Required]
        [MaxLength(100)]
        public required string Phrase { get; set; }
        /// <summary>
        /// New keywords start at sensitivity 0.5, with DebounceMs and MaxEditDistance at 0.
        /// </summary>
        public float Sensitivity { get; set; } = 0.5f;
        public int DebounceMs { get; set; } = 0;
        public int MaxEditDistance { get; set; } = 0;
    }
}
