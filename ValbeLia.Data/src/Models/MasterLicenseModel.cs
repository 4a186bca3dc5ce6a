/*
 * Stores a master license: connection limits, expiry, identity, signed blob and signature,
 * capabilities, quantities, and validity and revocation state, optionally tied to one instance.
 */
namespace ValbeLia.Models;

using System;
using System.ComponentModel.DataAnnotations;

public class MasterLicenseModel
{
    public required long? Id { get; set; }

    public long? AtherInstanceModelId { get; set; }

    [Required]
    public required int NUMBER_OF_CONNECTIONS_MAX { get; set; }

    [Required]
    public required int ALLOWED_BROWSER_CONNECTIONS_MAX { get; set; }

    public DateTimeOffset? DATE_TIME_OF_EXPIRY { get; set; }

    public string? LICENSE_ID { get; set; }

    public string? KEY_VERSION { get; set; }

    /// <summary>
    /// System.Text.Json writes this byte array as a base64 string.
    /// </summary>
    public byte[]? LICENSE_BLOB { get; set; }

    public string? SIGNATURE_BASE64 { get; set; }

    public string? ISSUER { get; set; }

    public string? CAPABILITIES { get; set; }

    [MaxLength(1000)]
    public string? QUANTITIES { get; set; }

    /// <summary>
    /// IsValid is stored as given; nothing in this class derives it from the expiry, the signature
    /// or RevokedAt.
    /// </summary>
    public bool IsValid { get; set; }

    public DateTimeOffset? RevokedAt { get; set; }

    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;
}
