/*
 * Stores one PEM public key with its version label and algorithm. A new object starts active, with
 * CreatedAt set to the UTC time at which it was constructed.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    public class PublicKeyModel
    {
        public long Id { get; set; }
        [Required]
        public required string KeyVersion { get; set; }
        [Required]
        public required string PublicKeyPem { get; set; }
        public string Algorithm { get; set; } = null;
        public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;
        public bool IsActive { get; set; } = true;
    }
}
