using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

public class PublicKeyModel
{
    public long Id { get; set; }

    /// <summary>
    /// Version label for this key. Several key rows can exist at once.
    /// </summary>
    [Required]
    public required string KeyVersion { get; set; }

    /// <summary>
    /// Stored as PKCS#1 PEM.
    /// </summary>
    [Required]
    public required string PublicKeyPem { get; set; }

    /// <summary>
    /// Key algorithm (e.g. RSA, ECDsa).
    /// </summary>
    public string? Algorithm { get; set; }

    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// New keys start active. Clearing this retires the key but keeps its row.
    /// </summary>
    public bool IsActive { get; set; } = true;
}
