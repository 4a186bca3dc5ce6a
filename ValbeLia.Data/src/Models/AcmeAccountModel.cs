using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    /// <summary>
    /// ACME account, kept distinct for staging vs production. The account key is
    /// sensitive, so <see cref="AccountKeyPem"/> is excluded from JSON serialization.
    /// </summary>
    public class AcmeAccountModel
    {
        /// <summary>
        /// Null until saved; the database assigns the key.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Staging and production accounts are separate rows, and this flag picks between them.
        /// </summary>
        public bool Staging { get; set; }

        [MaxLength(320)]
        public string? Email { get; set; }

        [JsonIgnore]
        [MaxLength(32000)]
        public string? AccountKeyPem { get; set; }

        [MaxLength(500)]
        public string? AccountUrl { get; set; }

        /// <summary>
        /// Creation time in Unix epoch milliseconds.
        /// </summary>
        public long CreatedUnixMs { get; set; }
    }
}
