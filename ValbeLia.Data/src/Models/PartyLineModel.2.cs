/*
 * Holds a party line's stored settings: its label, optional page, categories and per-line
 * transcription options. The id is generated by the database, yet JsonRequired means incoming JSON
 * must still include it, as null for a new line.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    public class PartyLineModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }
        public bool Enabled { get; set; } = true;

        public bool IntrameshGlobal { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Label { get; set; }

        [MaxLength(200)]
        public string? Page { get; set; }

        public ICollection<PartyLineCategoryModel>? PartyLineCategories { get; set; }

        // Per-line transcription.
        [MaxLength(100)]
        public string TranscriptionModelId { get; set; } = string.Empty;
        [MaxLength(16)]
        public string TranscriptionLanguage { get; set; } = string.Empty;
        public bool TranscriptionEnabled { get; set; }
        /// <summary>
        /// Partial results default to on, while transcription itself and saving to disk default to
        /// off.
        /// </summary>
        public bool TranscriptionPartialResults { get; set; } = true;
        public bool TranscriptionSaveToDisk { get; set; }
        public int TranscriptionRetentionDays { get; set; }
        public float TranscriptionMinConfidence { get; set; }
        // Phrases to bias towards.
        public List<string> TranscriptionHotwords { get; set; } = new();
        /// <summary>
        /// Both lists start empty rather than null, so code can add to them without a null check.
        /// </summary>
        public List<int> TranscriptionFileFormats { get; set; } = new();
    }
}
