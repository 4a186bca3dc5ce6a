/*
 * Request and result shapes for revoking a Core certificate, restarting a Core and setting stream
 * partner certificates. RevokedCertificateDto is filled from the Core's message by
 * GrpcAuthDtoExtensions. Partners are sent as PEM texts and returned with their fingerprint,
 * subject and expiry, and the results pair a success flag with an optional error.
 */
using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects;

public class RevokedCertificateDto {
    public string Serial { get; set; } = "";
    public string Note { get; set; } = "";
    public long RevokedUnixMs { get; set; }
}

public class RevokeCoreCertificateDto {
    public string Serial { get; set; } = "";
    public string? Note { get; set; }
}

public class RestartCoreDto {
    public string? Reason { get; set; }
}

public class RestartCoreResultDto {
    public bool Success { get; set; }
    public string? Error { get; set; }
}

public class StreamPartnerDto {
    public string Fingerprint { get; set; } = "";
    public string Subject { get; set; } = "";
    /// <summary>
    /// Kept as text, unlike the Unix-millisecond times used elsewhere in these DTOs.
    /// </summary>
    public string NotAfter { get; set; } = "";
    public string Pem { get; set; } = "";
}

public class SetStreamPartnersDto {
    public List<string> CertificatePems { get; set; } = new();
}

public class StreamPartnersResultDto {
    public bool Success { get; set; }
    public string? Error { get; set; }
    public List<StreamPartnerDto> Partners { get; set; } = new();
}
