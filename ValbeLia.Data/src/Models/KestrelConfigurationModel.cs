/*
 * Plain transfer types for Kestrel endpoint and certificate settings. They carry no data
 * annotations, so nothing here limits lengths or requires values. KestrelConfigurationModel holds
 * the endpoint list, CertificateInfo reports a certificate's details and lock state, and
 * GenerateCertificateRequest carries the inputs for a new certificate.
 */
namespace ValbeLia.Models;

using System;
using System.Collections.Generic;

public class KestrelConfigurationModel
{
    /// <summary>
    /// Starts as an empty list, so a fresh configuration has zero endpoints rather than null.
    /// </summary>
    public List<KestrelEndpointModel> Endpoints { get; set; } = new();
}

public class KestrelEndpointModel
{
    public string? OriginalName { get; set; }
    public bool Enabled { get; set; }
    public string? Url { get; set; }
    public string? CertificateThumbprint { get; set; }
    public string? CertificatePassword { get; set; }
    public bool UsesDefaultCertificate { get; set; }
    public KestrelCertificateState CertificateState { get; set; }
    public string? CertificateFileName { get; set; }
    public string? CertificateStore { get; set; }
    public string? CertificateSubject { get; set; }
    public DateTime? CertificateExpiry { get; set; }
    public bool IsCertificateValid { get; set; }

    public string Name { get; set; } = "";
}

public class CertificateInfo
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

public class GenerateCertificateRequest
{
    /// <summary>
    /// Without caller values the request asks for "localhost", 365 days of validity, no extra
    /// alternative names and no password.
    /// </summary>
    public string CommonName { get; set; } = "localhost";
    public string[]? SubjectAlternativeNames { get; set; }
    public int ValidityDays { get; set; } = 365;
    public string? Password { get; set; }
}
