/*
 * Turns certificate data from the core's protobuf replies, and from X509Certificate2 objects, into
 * DTOs for the web API, and defines request and result bodies for certificate actions. ToResultDto
 * converts a CertificateActionResponse and turns its CertificateStatus into a
 * CoreCertificateStatusDto. It then calls AddAdminTrust to add the admin side's view: trusted CAs
 * parsed from the instance's stored PEM, whether gRPC TLS is active, and whether the core is
 * verified.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using CertificateSource = ValbeLia.Protos.CertificateSource;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.DataTransferObjects;

public class CertificateDetailsDto
{
    public string Subject { get; set; } = "";
    public string Issuer { get; set; } = "";
    public List<string> DnsNames { get; set; } = new();
    public List<string> IpAddresses { get; set; } = new();
    public long NotBeforeUnixMs { get; set; }
    public long NotAfterUnixMs { get; set; }
    public string Sha256Fingerprint { get; set; } = "";
    public bool SelfSigned { get; set; }
    public bool IsCa { get; set; }
    public List<string> Uris { get; set; } = new();
    public string Serial { get; set; } = "";
}

public class CoreCertificateStatusDto
{
    public bool Reachable { get; set; }
    public string? Error { get; set; }
    public ValbeLia.Protos.CertificateSource Source { get; set; }
    public string? CertificateFile { get; set; }
    public string? PrivateKeyFile { get; set; }
    public string? CaCertFile { get; set; }
    public CertificateDetailsDto? Certificate { get; set; }
    public List<CertificateDetailsDto> CaCertificates { get; set; } = new();
    public bool GrpcTls { get; set; }
    public bool GrpcHotReload { get; set; }
    public List<string> RestartRequired { get; set; } = new();
    public bool AdminUsesTls { get; set; }
    public List<CertificateDetailsDto> AdminTrustedCa { get; set; } = new();
    public bool Verified { get; set; }
}

public class GenerateCertificatesDto
{
    public string? CommonName { get; set; }
    public List<string> DnsNames { get; set; } = new();
    public List<string> IpAddresses { get; set; } = new();
    public uint ValidityDays { get; set; }
    public bool NewCa { get; set; }
}

public class CreateSigningRequestDto
{
    public string? CommonName { get; set; }
    public List<string> DnsNames { get; set; } = new();
    public List<string> IpAddresses { get; set; } = new();
}

public class SigningRequestResultDto
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public string? CsrPem { get; set; }
    public string? CoreUri { get; set; }
}

public class InstallCertificatesDto
{
    public string? CaCertificatesPem { get; set; }
    public string CertificateChainPem { get; set; } = "";
    public string PrivateKeyPem { get; set; } = "";
}

public class CertificateActionResultDto
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public List<string> Warnings { get; set; } = new();
    public CoreCertificateStatusDto? Status { get; set; }
    public bool Restarting { get; set; }
    public string? RestartError { get; set; }
}

public static class CertificateDtoExtensions
{
    /// <summary>
    /// Copies each repeated proto field into a new list through collection spread, so the DTO does
    /// not share the proto's collections.
    /// </summary>
    public static CertificateDetailsDto ToDto(this CertificateDetails details) => new()
    {
        Subject = details.Subject,
        Issuer = details.Issuer,
        DnsNames = [.. details.DnsNames],
        IpAddresses = [.. details.IpAddresses],
        NotBeforeUnixMs = details.NotBeforeUnixMs,
        NotAfterUnixMs = details.NotAfterUnixMs,
        Sha256Fingerprint = details.Sha256Fingerprint,
        SelfSigned = details.SelfSigned,
        IsCa = details.IsCa,
        Uris = [.. details.Uris],
        Serial = details.Serial,
    };

    /// <summary>
    /// DnsNames, IpAddresses and Uris are not filled here and stay empty. Validity dates are
    /// converted to UTC and then to Unix milliseconds.
    /// </summary>
    public static CertificateDetailsDto ToDto(this X509Certificate2 certificate) => new()
    {
        Subject = certificate.Subject,
        Issuer = certificate.Issuer,
        NotBeforeUnixMs = new DateTimeOffset(certificate.NotBefore.ToUniversalTime()).ToUnixTimeMilliseconds(),
        NotAfterUnixMs = new DateTimeOffset(certificate.NotAfter.ToUniversalTime()).ToUnixTimeMilliseconds(),
        Sha256Fingerprint = string.Join(':', SHA256.HashData(certificate.RawData).Select(b => b.ToString("X2"))),
        SelfSigned = certificate.Subject == certificate.Issuer,
        IsCa = certificate.Extensions.OfType<X509BasicConstraintsExtension>().Any(e => e.CertificateAuthority),
        Serial = certificate.SerialNumber,
    };

    public static void AddAdminTrust(this CoreCertificateStatusDto dto, ValbeLia.Models.AtherInstanceModel instance)
    {
        try
        {
            // A null result from LoadCa gives an empty list. Any exception while loading or
            // converting is caught below and also gives an empty list.
            dto.AdminTrustedCa = CoreTrust.LoadCa(instance.TlsCaCertificatePem)
                ?.Select(c => c.ToDto()).ToList() ?? new List<CertificateDetailsDto>();
        }
        catch (Exception)
        {
            dto.AdminTrustedCa = new List<CertificateDetailsDto>();
        }

        dto.AdminUsesTls = instance.GrpcTlsActive;
        // Requires instance.Id to be set, because Value on a null nullable throws
        // InvalidOperationException.
        dto.Verified = CoreTrust.IsVerified(instance.Id!.Value);
    }
    
    public static CertificateActionResultDto ToResultDto(this CertificateActionResponse response,
        ValbeLia.Models.AtherInstanceModel instance)
    {
        // If the response has no CertificateStatus, Status stays null and admin trust is not
        // added.
        var status = response.CertificateStatus?.ToDto();
        if (status is not null) status.AddAdminTrust(instance);
        return new CertificateActionResultDto
        {
            Success = response.Status == AudioActionStatus.Success,
            Error = string.IsNullOrEmpty(response.Error) ? null : response.Error,
            Warnings = [.. response.Warnings],
            Status = status,
            Restarting = response.Restarting,
            RestartError = string.IsNullOrEmpty(response.RestartError) ? null : response.RestartError,
        };
    }

    /// <summary>
    /// Reachable is always true because a status arrived from the core. Only Error is changed from
    /// empty to null; the file paths are copied as given.
    /// </summary>
    public static CoreCertificateStatusDto ToDto(this CertificateStatus status) => new()
    {
        Reachable = true,
        Error = string.IsNullOrEmpty(status.Error) ? null : status.Error,
        Source = status.Source,
        CertificateFile = status.CertificateFile,
        PrivateKeyFile = status.PrivateKeyFile,
        CaCertFile = status.CaCertFile,
        Certificate = (status.Certificate)?.ToDto(),
        CaCertificates = [.. status.CaCertificates.Select(c => c.ToDto())],
        GrpcTls = status.GrpcTls,
        GrpcHotReload = status.GrpcHotReload,
        RestartRequired = [.. status.RestartRequired],
    };
}
