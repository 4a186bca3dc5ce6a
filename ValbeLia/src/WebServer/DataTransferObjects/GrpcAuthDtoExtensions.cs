/*
 * Converts the Core's gRPC auth and status messages into the admin REST DTOs through one ToDto
 * extension per message type. Nested messages reuse the smaller converters: streams and status
 * both call the AuthPrincipal converter for their caller, and status calls the controller
 * converter. Every DTO built here from a received message reports Supported as true, and status
 * also reports Reachable as true. Stream lists are re-sorted, so their order does not depend on
 * the order the Core sent them.
 */
using System;
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

// Conversions between the Core gRPC messages and the admin REST DTOs.
public static class GrpcAuthDtoExtensions
{
    public static GrpcAuthPrincipalDto ToDto(this AuthPrincipal principal) => new()
    {
        Kind = principal.Kind,
        Id = principal.Id,
        Name = principal.Name,
        Role = principal.Role,
        CertificateSerial = principal.CertificateSerial,
        Uri = principal.Uri,
    };

    /// <summary>
    /// Service keeps only the part after the last dot of the service path. For "/pkg.sub.Svc/Call"
    /// that gives Service "Svc" and Call "Call". With no slash, Service is "" and Call is the whole
    /// trimmed method. With no dot, the full service path is kept.
    /// </summary>
    public static ActiveGrpcStreamDto ToDto(this ActiveRpcStream stream)
    {
        // The method comes through as "/package.Service/Call" (gRPC's wire format) and is split here
        // into its service and call names.
        var path = stream.Method.TrimStart('/');
        var slash = path.LastIndexOf('/');
        var service = slash < 0 ? "" : path[..slash];
        var call = slash < 0 ? path : path[(slash + 1)..];
        var dot = service.LastIndexOf('.');

        return new ActiveGrpcStreamDto
        {
            Id = stream.Id,
            Method = stream.Method,
            Service = dot < 0 ? service : service[(dot + 1)..],
            Call = call,
            Type = stream.Type,
            Peer = stream.Peer,
            Transport = stream.Transport,
            Address = stream.Address,
            Port = stream.Port,
            Caller = stream.Caller?.ToDto(),
            StartedUnixMs = stream.StartedUnixMs,
            MessagesSent = stream.MessagesSent,
            MessagesReceived = stream.MessagesReceived,
        };
    }

    /// <summary>
    /// Streams are ordered by StartedUnixMs. Streams that started in the same millisecond fall back
    /// to Id, so repeated listings of the same set come out in the same order.
    /// </summary>
    public static ActiveGrpcStreamsDto ToDto(this ListActiveRpcStreamsResponse response) => new()
    {
        Supported = true,
        SampledUnixMs = response.SampledUnixMs,
        Streams = response.Streams
            .Select(s => s.ToDto())
            .OrderBy(s => s.StartedUnixMs)
            .ThenBy(s => s.Id)
            .ToList(),
    };

    // adminKeyId is the id of the key authorising the call being answered; that key is flagged as the admin key.
    public static GrpcApiKeyInfoDto ToDto(this ApiKeyInfo info, string? adminKeyId) => new()
    {
        Id = info.Id,
        Name = info.Name,
        Role = info.Role,
        CreatedUnixMs = info.CreatedUnixMs,
        ExpiresUnixMs = info.ExpiresUnixMs,
        LastUsedUnixMs = info.LastUsedUnixMs,
        Revoked = info.Revoked,
        IsAdminKey = adminKeyId != null && info.Id == adminKeyId,
    };

    /// <summary>
    /// Controller is null when the Core reports no controller or an empty AdminId, so a blank
    /// record is not shown as an owner. CallerPermissions are cast value for value onto
    /// GrpcPermission.
    /// </summary>
    public static CoreAuthStatusDto ToDto(this AuthStatus status) => new()
    {
        Reachable = true,
        Supported = true,
        Mode = status.Mode,
        CoreId = status.CoreId,
        Tls = status.Tls,
        LocalSocketPath = status.LocalSocketPath,
        ActiveApiKeys = status.ActiveApiKeys,
        Caller = status.Caller?.ToDto(),
        TokenLifetimeSeconds = status.TokenLifetimeSeconds,
        ClientCertificateLifetimeSeconds = status.ClientCertificateLifetimeSeconds,
        WouldRefuseCount = status.WouldRefuseCount,
        BadCredentialCount = status.BadCredentialCount,
        ClientCertificates = status.ClientCertificates,
        CoreUri = status.CoreUri,
        CallerPermissions = status.CallerPermissions.Select(p => (GrpcPermission)p).ToList(),
        Controller = string.IsNullOrEmpty(status.Controller?.AdminId) ? null : status.Controller!.ToDto(),
        TrustedCas = status.TrustedCas.Select(ca => new TrustedCaDto { Subject = ca.Subject, Sha256 = ca.Sha256 }).ToList(),
    };

    // The Admin that owns this Core, exactly as the Core recorded it. Every field comes straight from the
    // message.
    public static CoreControllerDto ToDto(this ControllerInfo controller) => new()
    {
        AdminId = controller.AdminId,
        AdminName = controller.AdminName,
        AdminUrl = controller.AdminUrl,
        Contact = controller.Contact,
        CaFingerprints = controller.CaSha256.ToList(),
        SetUnixMs = controller.SetUnixMs,
        SetBy = controller.SetBy,
    };

    /// <summary>
    /// Copies the serial, note and revocation time of one revoked certificate unchanged.
    /// </summary>
    public static RevokedCertificateDto ToDto(this RevokedCertificate certificate) => new()
    {
        Serial = certificate.Serial,
        Note = certificate.Note,
        RevokedUnixMs = certificate.RevokedUnixMs,
    };
}
