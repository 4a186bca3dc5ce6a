namespace ValbeLia.Models;

using ValbeLia.Models.Enums;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// A client identity for the gRPC listener.
public class GrpcCredentialModel
{
    /// <summary>
    /// Nullable so a new credential can be created before the database assigns its key.
    /// </summary>
    public long? Id { get; set; }

    public GrpcCredentialOwnerKind OwnerKind { get; set; }

    [Required]
    [MaxLength(200)]
    public required string OwnerName { get; set; }

    public GrpcCredentialSource Source { get; set; }

    public GrpcAuthRole Role { get; set; } = GrpcAuthRole.Operator;

    public long? CertificateAuthorityId { get; set; }

    [MaxLength(32000)]
    public string? CertificatePem { get; set; }

    /// <summary>
    /// Only this attribute keeps the key out of JSON; any other serializer path is not covered by
    /// it.
    /// </summary>
    [JsonIgnore] // never serialized through a DTO/API response -- the admin UI shouldn't read back a private key from an API call either.
    [MaxLength(32000)]
    public string? PrivateKeyPem { get; set; }

    /// <summary>
    /// Unix epoch milliseconds, as are CreatedUnixMs and RevokedUnixMs below.
    /// </summary>
    public long NotAfterUnixMs { get; set; }

    [MaxLength(500)]
    public string Subject { get; set; } = "";

    [MaxLength(100)]
    public string SerialNumber { get; set; } = "";

    [MaxLength(200)]
    public string Sha256Fingerprint { get; set; } = "";

    public long CreatedUnixMs { get; set; }

    /// <summary>
    /// Null means the credential is not revoked.
    /// </summary>
    public long? RevokedUnixMs { get; set; }
}
