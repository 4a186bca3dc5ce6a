/*
 * Shapes the web API's gRPC credential and access-control payloads: credential records, create and
 * upload requests, a result wrapper, an instance-by-credential access matrix, per-instance sync
 * outcomes, and small pairing-code and stream-key holders. GrpcCredentialDto is used on its own
 * inside GrpcCredentialResultDto and as the row list of GrpcAccessMatrixDto, whose Cells link a
 * credential Id to an instance Id. The extension methods build DTOs from a certificate authority
 * model plus caller-supplied counts, and from a provisioner SyncResult, by straight field copies.
 */
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// OwnerExists and the two instance counts are plain values set by whoever builds the DTO; nothing
/// in this type computes them.
/// </summary>
public class GrpcCredentialDto
{
    public long Id { get; set; }
    public GrpcCredentialOwnerKind OwnerKind { get; set; }
    public string OwnerName { get; set; } = "";
    public bool OwnerExists { get; set; }
    public GrpcAuthRole Role { get; set; }
    public GrpcCredentialSource Source { get; set; }
    public long? CertificateAuthorityId { get; set; }
    public string? CertificateAuthorityName { get; set; }
    public string Subject { get; set; } = "";
    public string SerialNumber { get; set; } = "";
    public string Sha256Fingerprint { get; set; } = "";
    /// <summary>
    /// CertificatePem is nullable, while Subject, serial number and fingerprint start as empty
    /// strings and so are never null by default.
    /// </summary>
    public string? CertificatePem { get; set; }
    public long NotAfterUnixMs { get; set; }
    public long CreatedUnixMs { get; set; }
    public long? RevokedUnixMs { get; set; }
    /// <summary>How many instances this credential is allowed on (0 = none).</summary>
    public int AllowedInstanceCount { get; set; }
    /// <summary>How many of those allowed instances are confirmed synced.</summary>
    public int ProvisionedInstanceCount { get; set; }
}

public class CreateGrpcCredentialDto
{
    public GrpcCredentialOwnerKind OwnerKind { get; set; }
    public string OwnerName { get; set; } = "";
    /// <summary>
    /// Role starts as Admin, so a request body that omits it leaves Admin in place.
    /// </summary>
    public GrpcAuthRole Role { get; set; } = GrpcAuthRole.Admin;

    public long? CertificateAuthorityId { get; set; }

    public int ValidityDays { get; set; }
}

public class UploadGrpcCredentialDto
{
    public GrpcCredentialOwnerKind OwnerKind { get; set; }
    public string OwnerName { get; set; } = "";
    public GrpcAuthRole Role { get; set; } = GrpcAuthRole.Admin;
    /// <summary>
    /// Both PEM fields start as empty strings, so a body that omits either arrives as "" rather
    /// than null.
    /// </summary>
    public string CertificatePem { get; set; } = "";
    public string PrivateKeyPem { get; set; } = "";
}

public class GrpcCredentialResultDto
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public GrpcCredentialDto? Credential { get; set; }
}

/// <summary>One instance column of the access matrix.</summary>
public class GrpcAccessInstanceDto
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    /// <summary>
    /// TLS posture observed at sync time; null = nothing observed yet.
    /// </summary>
    public GrpcAuthMode? Mode { get; set; }
    public bool Connected { get; set; }
}

public class GrpcAccessCellDto
{
    public long CredentialId { get; set; }
    public long InstanceId { get; set; }
    public bool Allowed { get; set; }
    public bool Provisioned { get; set; }
    public string? LastError { get; set; }
}

/// <summary>
/// Cells point into Instances and Credentials by InstanceId and CredentialId instead of nesting
/// them; no check here ties a cell's Ids to entries in the two lists.
/// </summary>
public class GrpcAccessMatrixDto
{
    public List<GrpcAccessInstanceDto> Instances { get; set; } = [];
    public List<GrpcCredentialDto> Credentials { get; set; } = [];
    public List<GrpcAccessCellDto> Cells { get; set; } = [];
}

public class SetGrpcAccessDto
{
    public long CredentialId { get; set; }
    public long InstanceId { get; set; }
    public bool Allowed { get; set; }
}

/// <summary>Per-instance result of re-pushing the trust + ACL set.</summary>
public class GrpcAccessSyncResultDto
{
    public long InstanceId { get; set; }
    public bool Reachable { get; set; }
    public int Provisioned { get; set; }
    public int Revoked { get; set; }
    public int Failed { get; set; }
    public string? Error { get; set; }
}

public static class GrpcSecurityDtoExtensions
{
    /// <summary>
    /// Id goes through the null-forgiving operator and then .Value, so the model must already carry
    /// an Id; a null Id throws InvalidOperationException. The two counts come from the caller, not
    /// from the model.
    /// </summary>
    public static CertificateAuthorityDto ToDto(
        this CertificateAuthorityModel ca,
        int instanceCount,
        int credentialCount) =>
        new()
        {
            Id = ca.Id!.Value,
            Name = ca.Name,
            CertificatePem = ca.CertificatePem,
            AdminIsCa = ca.AdminIsCa,
            Subject = ca.Subject,
            Sha256Fingerprint = ca.Sha256Fingerprint,
            NotAfterUnixMs = ca.NotAfterUnixMs,
            CreatedUnixMs = ca.CreatedUnixMs,
            IsDefault = ca.IsDefault,
            InstanceCount = instanceCount,
            CredentialCount = credentialCount
        };

    /// <summary>
    /// Copies SyncResult field by field, so any new SyncResult field has to be added here to reach
    /// the web shape.
    /// </summary>
    public static GrpcAccessSyncResultDto ToDto(
        this GrpcCredentialProvisioner.SyncResult result) =>
        new()
        {
            InstanceId = result.InstanceId,
            Reachable = result.Reachable,
            Provisioned = result.Provisioned,
            Revoked = result.Revoked,
            Failed = result.Failed,
            Error = result.Error
        };
}

/// <summary>
/// Each of the pairing and stream-key types wraps strings that start as empty.
/// </summary>
public class PairingCodeRequestDto {
    public string Endpoint { get; set; } = "";
}

public class PairingCodeTextDto {
    public string Code { get; set; } = "";
}

public class PairingCodeDto {
    public string Code { get; set; } = "";
    public string PairingId { get; set; } = "";
    public string Endpoint { get; set; } = "";
}

public class StreamKeyDto {
    public string Key { get; set; } = "";
}
