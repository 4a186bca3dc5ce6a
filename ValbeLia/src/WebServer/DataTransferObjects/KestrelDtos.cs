/*
 * Defines the shapes exchanged for endpoint and certificate settings and maps them to and from
 * KestrelConfigurationModel, KestrelEndpointModel and CertificateInfo. A configuration goes out
 * through ToDto, which maps each endpoint in turn and blanks its password. It comes back in
 * through ToModel, which maps each endpoint back and passes the submitted password into the model.
 * CertificateInfo maps only outward, to CertificateInfoDto; the generate and upload request types
 * have no mappers here.
 */
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// DTO for Kestrel configuration
/// </summary>
public class KestrelConfigurationDto
{
    /// <summary>
    /// Starts as an empty list, so a new instance serializes with no endpoints; ToModel still
    /// guards against a deserialized null.
    /// </summary>
    public List<KestrelEndpointDto> Endpoints { get; set; } = new();
}

/// <summary>
/// DTO for a Kestrel endpoint
/// </summary>
public class KestrelEndpointDto
{
    /// <summary>
    /// Kept apart from Name and copied unchanged in both directions by the mappers.
    /// </summary>
    public string? OriginalName { get; set; }
    public string Name { get; set; } = "";
    public bool Enabled { get; set; }
    public string? Url { get; set; }
    public string? CertificateThumbprint { get; set; }
    /// <summary>
    /// Accepted from the browser; ToDto leaves it empty so the stored password is never sent back out.
    /// </summary>
    public string? CertificatePassword { get; set; }
    public bool UsesDefaultCertificate { get; set; }
    public KestrelCertificateState CertificateState { get; set; }
    public string? CertificateFileName { get; set; }
    public string? CertificateStore { get; set; }
    public string? CertificateSubject { get; set; }
    public DateTime? CertificateExpiry { get; set; }
    public bool IsCertificateValid { get; set; }
}

/// <summary>
/// DTO for certificate information
/// </summary>
public class CertificateInfoDto
{
    public string? Subject { get; set; }
    public string? Issuer { get; set; }
    public DateTime? NotBefore { get; set; }
    public DateTime? NotAfter { get; set; }
    public string? Thumbprint { get; set; }
    public bool IsValid { get; set; }
    public string[]? SubjectAlternativeNames { get; set; }
    public string? FileName { get; set; }
    public bool IsLocked { get; set; }
}

/// <summary>
/// DTO for generating a self-signed certificate
/// </summary>
public class GenerateCertificateRequestDto
{
    /// <summary>
    /// These defaults apply when a request omits the field: a common name of localhost and 365 days
    /// of validity.
    /// </summary>
    public string CommonName { get; set; } = "localhost";
    
    public int ValidityDays { get; set; } = 365;
    
    public string[]? SubjectAlternativeNames { get; set; }
    
    public string? Password { get; set; }
}

/// <summary>
/// DTO for uploading a certificate
/// </summary>
public class UploadCertificateRequestDto
{
    public string FileName { get; set; } = "";
    
    public string Base64Content { get; set; } = "";
    
    public string? Password { get; set; }
}

/// <summary>
/// Extension methods for Kestrel mapping
/// </summary>
public static class KestrelConfigurationDtoExtensions
{
    public static KestrelConfigurationDto ToDto(this KestrelConfigurationModel model)
    {
        return new KestrelConfigurationDto
        {
            Endpoints = model.Endpoints.Select(e => e.ToDto()).ToList()
        };
    }

    /// <summary>
    /// A null Endpoints list, as a body with "Endpoints": null would produce, gives a model with no
    /// endpoints instead of throwing in Select.
    /// </summary>
    public static KestrelConfigurationModel ToModel(this KestrelConfigurationDto dto)
    {
        return new KestrelConfigurationModel
        {
            Endpoints = (dto.Endpoints ?? new()).Select(e => e.ToModel()).ToList()
        };
    }

    /// <summary>
    /// Every field is copied except CertificatePassword, which is always null here; a DTO sent back
    /// unchanged through ToModel therefore carries a null password unless the browser fills one in.
    /// </summary>
    public static KestrelEndpointDto ToDto(this KestrelEndpointModel model)
    {
        return new KestrelEndpointDto
        {
            OriginalName = model.OriginalName,
            Name = model.Name,
            Enabled = model.Enabled,
            Url = model.Url,
            CertificateThumbprint = model.CertificateThumbprint,
            CertificatePassword = null,
            UsesDefaultCertificate = model.UsesDefaultCertificate,
            CertificateState = model.CertificateState,
            CertificateFileName = model.CertificateFileName,
            CertificateStore = model.CertificateStore,
            CertificateSubject = model.CertificateSubject,
            CertificateExpiry = model.CertificateExpiry,
            IsCertificateValid = model.IsCertificateValid
        };
    }

    /// <summary>
    /// Only Name gets a fallback, empty when null; every other field, CertificatePassword included,
    /// passes through as given.
    /// </summary>
    public static KestrelEndpointModel ToModel(this KestrelEndpointDto dto)
    {
        return new KestrelEndpointModel
        {
            OriginalName = dto.OriginalName,
            Name = dto.Name ?? "",
            Enabled = dto.Enabled,
            Url = dto.Url,
            CertificateThumbprint = dto.CertificateThumbprint,
            CertificatePassword = dto.CertificatePassword,
            UsesDefaultCertificate = dto.UsesDefaultCertificate,
            CertificateState = dto.CertificateState,
            CertificateFileName = dto.CertificateFileName,
            CertificateStore = dto.CertificateStore,
            CertificateSubject = dto.CertificateSubject,
            CertificateExpiry = dto.CertificateExpiry,
            IsCertificateValid = dto.IsCertificateValid
        };
    }

    /// <summary>
    /// Copies the certificate details field for field; SubjectAlternativeNames is the same array
    /// instance, so changing it through one object shows in the other.
    /// </summary>
    public static CertificateInfoDto ToDto(this CertificateInfo model)
    {
        return new CertificateInfoDto
        {
            Subject = model.Subject,
            Issuer = model.Issuer,
            NotBefore = model.NotBefore,
            NotAfter = model.NotAfter,
            Thumbprint = model.Thumbprint,
            IsValid = model.IsValid,
            SubjectAlternativeNames = model.SubjectAlternativeNames,
            FileName = model.FileName,
            IsLocked = model.IsLocked
        };
    }
}
