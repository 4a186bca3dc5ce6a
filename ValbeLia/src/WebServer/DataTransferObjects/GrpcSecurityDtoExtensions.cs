/*
 * Request and response shapes for the admin's certificate authority, credential and access-matrix
 * endpoints. The two extensions turn a stored CA model and a provisioner sync result into these
 * DTOs. String properties default to "" and lists to empty ones, so bodies that leave a field out
 * still deserialize to non-null values.
 */
using System.Collections.Generic;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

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

/// <summary>
/// InstanceCount and CredentialCount are not stored on the CA model. They are passed in by the
/// caller of ToDto.
/// </summary>
public class CertificateAuthorityDto {
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string CertificatePem { get; set; } = "";
    public bool AdminIsCa { get; set; }
    public string Subject { get; set; } = "";
    public string Sha256Fingerprint { get; set; } = "";
    public long NotAfterUnixMs { get; set; }
    public long CreatedUnixMs { get; set; }
    public bool IsDefault { get; set; }
    public int InstanceCount { get; set; }
    public int CredentialCount { get; set; }
}

public class CreateCertificateAuthorityDto {
    public string Name { get; set; } = "";
    public int ValidityDays { get; set; }
    public bool MakeDefault { get; set; }
}

public class UploadCertificateAuthorityDto {
    public string Name { get; set; } = "";
    public string CertificatePem { get; set; } = "";
    public string? PrivateKeyPem { get; set; }
    public bool MakeDefault { get; set; }
}

/// <summary>
/// Uses CertificateAuthorityId as a nullable id, together with the instance ids to apply it to. It
/// also carries the validity, DNS names and IP addresses used for the issued certificates.
/// </summary>
public class ApplyCertificateAuthorityDto {
    public long? CertificateAuthorityId { get; set; }
    public List<long> InstanceIds { get; set; } = new();
    public bool MakeDefault { get; set; }
    public int ValidityDays { get; set; }
    public List<string> DnsNames { get; set; } = new();
    public List<string> IpAddresses { get; set; } = new();
}

/// <summary>
/// Pairs one target instance with its own action result, so a multi-instance apply can report a
/// result per instance.
/// </summary>
public class ApplyCertificateAuthorityResultDto {
    public long InstanceId { get; set; }
    public string InstanceName { get; set; } = "";
    public CertificateActionResultDto Result { get; set; } = new();
}

public class GrpcSecurityActionResultDto {
    public bool Success { get; set; }
    public string? Error { get; set; }
}

public static class GrpcSecurityDtoExtensions {
    /// <summary>
    /// Requires a persisted model. If ca.Id is null, reading Id!.Value throws
    /// InvalidOperationException.
    /// </summary>
    public static CertificateAuthorityDto ToDto(this CertificateAuthorityModel ca, int instanceCount, int credentialCount) => new() {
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
        CredentialCount = credentialCount,
    };

    /// <summary>
    /// Copies the per-instance sync counts and error field for field. No totals are computed here.
    /// </summary>
    public static GrpcAccessSyncResultDto ToDto(this GrpcCredentialProvisioner.SyncResult result) => new() {
        InstanceId = result.InstanceId,
        Reachable = result.Reachable,
        Provisioned = result.Provisioned,
        Revoked = result.Revoked,
        Failed = result.Failed,
        Error = result.Error,
    };
}

/// <summary>
/// The credential row of the access matrix. AllowedInstanceCount and ProvisionedInstanceCount
/// summarise that credential's cells across instances.
/// </summary>
public class GrpcCredentialDto {
    public long Id { get; set; }
    public GrpcCredentialOwnerKind OwnerKind { get; set; }
    public string OwnerName { get; set; } = "";
    public bool OwnerExists { get; set; }
    public GrpcAuthRole Role { get; set; }
    public GrpcCredentialSource Source { get; set; }
    public long? CertificateAuthorityId { get; set; }
    public string? CertificateAuthorityName { get; set; }
    public string? CertificatePem { get; set; }
    public string Subject { get; set; } = "";
    public string SerialNumber { get; set; } = "";
    public string Sha256Fingerprint { get; set; } = "";
    public long NotAfterUnixMs { get; set; }
    public long CreatedUnixMs { get; set; }
    public long? RevokedUnixMs { get; set; }
    public int AllowedInstanceCount { get; set; }
    public int ProvisionedInstanceCount { get; set; }
}

public class CreateGrpcCredentialDto {
    public GrpcCredentialOwnerKind OwnerKind { get; set; }
    public string OwnerName { get; set; } = "";
    /// <summary>
    /// When a request body omits Role, the initializer leaves it as Director.
    /// </summary>
    public GrpcAuthRole Role { get; set; } = GrpcAuthRole.Director;
    public long? CertificateAuthorityId { get; set; }
    public int ValidityDays { get; set; }
}

public class UploadGrpcCredentialDto {
    public GrpcCredentialOwnerKind OwnerKind { get; set; }
    public string OwnerName { get; set; } = "";
    /// <summary>
    /// Same Director default as the create request when Role is absent from the upload body.
    /// </summary>
    public GrpcAuthRole Role { get; set; } = GrpcAuthRole.Director;
    public string CertificatePem { get; set; } = "";
    public string PrivateKeyPem { get; set; } = "";
}

public class GrpcCredentialResultDto {
    public bool Success { get; set; }
    public string? Error { get; set; }
    public GrpcCredentialDto? Credential { get; set; }
}

public class GrpcAccessInstanceDto {
    public long Id { get; set; }
    public string Name { get; set; } = "";
    /// <summary>
    /// Mode is nullable so that an instance without a known auth mode can still appear as a column.
    /// </summary>
    public GrpcAuthMode? Mode { get; set; }
    public bool Connected { get; set; }
}

/// <summary>
/// One matrix cell, identified by the pair of CredentialId and InstanceId. Allowed records the
/// requested access, and Provisioned records whether the credential is actually in place on that
/// instance.
/// </summary>
public class GrpcAccessCellDto {
    public long CredentialId { get; set; }
    public long InstanceId { get; set; }
    public bool Allowed { get; set; }
    public bool Provisioned { get; set; }
    public string? LastError { get; set; }
}

/// <summary>
/// Cells refer to entries in Instances and Credentials by id rather than embedding them.
/// </summary>
public class GrpcAccessMatrixDto {
    public List<GrpcAccessInstanceDto> Instances { get; set; } = new();
    public List<GrpcCredentialDto> Credentials { get; set; } = new();
    public List<GrpcAccessCellDto> Cells { get; set; } = new();
}

public class SetGrpcAccessDto {
    public long CredentialId { get; set; }
    public long InstanceId { get; set; }
    public bool Allowed { get; set; }
}

/// <summary>
/// Provisioned, Revoked and Failed count credentials for one instance. Error is set when the sync
/// could not complete.
/// </summary>
public class GrpcAccessSyncResultDto {
    public long InstanceId { get; set; }
    public bool Reachable { get; set; }
    public int Provisioned { get; set; }
    public int Revoked { get; set; }
    public int Failed { get; set; }
    public string? Error { get; set; }
}
