/*
 * Defines the shapes the web server uses for core gRPC authentication, API keys, certificate
 * authorities, revocations, restarts and live RPC streams. It also holds extension methods that
 * turn the core's protobuf messages into those shapes. The conversions copy fields one for one and
 * cast protobuf enums to the model enums by number. Some DTO fields are not set by these
 * conversions, such as the admin-key flags on the status and the ownership fields on trusted CAs,
 * and stay at their defaults there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using GrpcAuthMode = ValbeLia.Models.Enums.GrpcAuthMode;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Who made a call, as the core reports it; built by AuthPrincipal.ToDto and attached both to the
/// auth status and to each active stream.
/// </summary>
public class GrpcAuthPrincipalDto
{
    public GrpcAuthPrincipalKind Kind              { get; set; }
    public string                Id                { get; set; } = "";
    public string                Name              { get; set; } = "";
    public GrpcAuthRole          Role              { get; set; }
    public string                CertificateSerial { get; set; } = "";
    public string                Uri               { get; set; } = "";
}

/// <summary>
/// Auth state of one core as shown to the web UI. AuthStatus.ToDto fills the core-reported fields
/// and sets Reachable and Supported to true. Error, AdminKeyId, AdminKeyConfigured,
/// AdminKeyAccepted, ThisAdminId, ControllerSupported and AccessDenied are left at their defaults
/// by that method.
/// </summary>
public class CoreAuthStatusDto
{
    public bool               Reachable        { get; set; }
    public string             Error            { get; set; }
    public bool               Supported        { get; set; }
    public string             CoreId           { get; set; } = "";
    public GrpcAuthMode       Mode             { get; set; }
    public bool               Tls              { get; set; }
    public string             LocalSocketPath  { get; set; } = "";
    public int                ActiveApiKeys    { get; set; }
    public GrpcAuthPrincipalDto Caller         { get; set; }
    /// <summary>
    /// These two lifetimes are in seconds, unlike the Unix-millisecond times used elsewhere in
    /// these DTOs.
    /// </summary>
    public long               TokenLifetimeSeconds             { get; set; }
    public long               ClientCertificateLifetimeSeconds { get; set; }
    public ulong              WouldRefuseCount                 { get; set; }
    public ulong              BadCredentialCount               { get; set; }
    public bool               ClientCertificates               { get; set; }
    public string             AdminKeyId                       { get; set; }
    public bool               AdminKeyConfigured               { get; set; }
    public bool               AdminKeyAccepted                 { get; set; }
    public string             CoreUri                          { get; set; } = "";
    /// <summary>
    /// One entry per permission in the core's list, in the same order.
    /// </summary>
    public List<GrpcPermission> CallerPermissions { get; set; } = new();
    public List<TrustedCaDto>  TrustedCas       { get; set; } = new();
    /// <summary>
    /// Null when the core sends no controller or one whose AdminId is null or empty.
    /// </summary>
    public CoreControllerDto   Controller       { get; set; }
    public string              ThisAdminId      { get; set; } = "";
    public bool                ControllerSupported { get; set; }
    public bool                AccessDenied     { get; set; }
}

public class UseGrpcApiKeyDto { public string ApiKey { get; set; } = ""; }

/// <summary>
/// AdminId is nullable while AdminName defaults to empty, so a request may leave out the id.
/// </summary>
public class ShareGrpcAccessDto
{
    public string? AdminId   { get; set; }
    public string AdminName { get; set; } = "";
}

public class CoreProbeDto
{
    public bool   Reached             { get; set; }
    public string Error               { get; set; }
    public string CoreId              { get; set; } = "";
    public GrpcAuthMode Mode          { get; set; }
    public bool   Tls                 { get; set; }
    public CoreControllerDto Controller { get; set; }
    public List<TrustedCaDto> TrustedCas { get; set; } = new();
    public bool   Verified            { get; set; }
}

/// <summary>
/// Controller record of a core. ControllerInfo.ToDto fills the first seven fields, while
/// IsThisAdmin, KnownOnNetwork and NetworkAddress stay false, false and null from that method.
/// </summary>
public class CoreControllerDto
{
    public string   AdminId      { get; set; } = "";
    public string   AdminName    { get; set; } = "";
    public string   AdminUrl     { get; set; } = "";
    public string   Contact      { get; set; } = "";
    public List<string> CaFingerprints { get; set; } = new();
    public long     SetUnixMs    { get; set; }
    public string   SetBy        { get; set; } = "";
    public bool     IsThisAdmin  { get; set; }
    public bool     KnownOnNetwork { get; set; }
    public string   NetworkAddress { get; set; }
}

public class KnownAdminDto
{
    public string Id                { get; set; } = "";
    public string Name              { get; set; }
    public string Url               { get; set; }
    public string Contact           { get; set; }
    public string Version           { get; set; }
    public List<string> CaFingerprints { get; set; } = new();
    public string Address           { get; set; } = "";
    public long   LastSeenUnixMs    { get; set; }
}

/// <summary>
/// AuthStatus.ToDto sets only Subject and Sha256, so OwnedByThisAdmin stays false and OwnerId and
/// OwnerName stay null from that method.
/// </summary>
public class TrustedCaDto
{
    public string Subject              { get; set; } = "";
    public string Sha256               { get; set; } = "";
    public bool   OwnedByThisAdmin     { get; set; }
    public string OwnerId              { get; set; }
    public string OwnerName            { get; set; }
}

/// <summary>
/// AllowAllCredentials is nullable, so a request can leave it unset rather than send false.
/// </summary>
public class SetGrpcAuthModeDto
{
    public GrpcAuthMode Mode              { get; set; }
    public bool?        AllowAllCredentials { get; set; }
}

/// <summary>
/// IsAdminKey is derived by ApiKeyInfo.ToDto from the admin key id passed to it, and
/// CredentialOwner is not set by that method.
/// </summary>
public class GrpcApiKeyInfoDto
{
    public string              Id           { get; set; } = "";
    public string              Name         { get; set; } = "";
    public GrpcAuthRole        Role         { get; set; }
    public long                CreatedUnixMs { get; set; }
    public long                ExpiresUnixMs { get; set; }
    public long                LastUsedUnixMs { get; set; }
    public bool                Revoked      { get; set; }
    public bool                IsAdminKey   { get; set; }
    public string              CredentialOwner { get; set; }
}

/// <summary>
/// LifetimeSeconds is in seconds, while the resulting key info reports its times in Unix
/// milliseconds.
/// </summary>
public class CreateGrpcApiKeyDto
{
    public string       Name            { get; set; } = "";
    public GrpcAuthRole Role            { get; set; }
    public long         LifetimeSeconds { get; set; }
}

public class CreateGrpcApiKeyResultDto
{
    public bool              Success { get; set; }
    public string            Error   { get; set; }
    public string            ApiKey  { get; set; }
    public GrpcApiKeyInfoDto Info    { get; set; }
}

public class GrpcAuthActionResultDto
{
    public bool             Success { get; set; }
    public string           Error   { get; set; }
    public CoreAuthStatusDto Status  { get; set; }
}

public class RevokeGrpcApiKeyDto { public string Id { get; set; } = ""; }

/// <summary>
/// Service and Call are derived from Method by ActiveRpcStream.ToDto, while Method keeps the raw
/// path.
/// </summary>
public class ActiveGrpcStreamDto
{
    public ulong                Id               { get; set; }
    public string               Method           { get; set; } = "";
    public string               Service          { get; set; } = "";
    public string               Call             { get; set; } = "";
    public GrpcStreamType       Type             { get; set; }
    public string               Peer             { get; set; } = "";
    public GrpcAuthPrincipalDto Caller           { get; set; }
    public string               Transport        { get; set; } = "";
    public string               Address          { get; set; } = "";
    public uint                 Port             { get; set; }
    public long                 StartedUnixMs    { get; set; }
    public ulong                MessagesSent     { get; set; }
    public ulong                MessagesReceived { get; set; }
}

public class ActiveGrpcStreamsDto
{
    public bool                      Supported     { get; set; }
    public string                    Error         { get; set; }
    public long                      SampledUnixMs { get; set; }
    public List<ActiveGrpcStreamDto> Streams       { get; set; } = new();
}

public class RevokedCertificateDto
{
    public string Serial        { get; set; } = "";
    public string Note          { get; set; } = "";
    public long   RevokedUnixMs { get; set; }
}

public class RevokeCoreCertificateDto
{
    public string Serial { get; set; } = "";
    public string? Note   { get; set; }
}

public class RestartCoreDto { public string? Reason { get; set; } }

public class RestartCoreResultDto
{
    public bool   Success { get; set; }
    public string Error   { get; set; }
}

public class CertificateAuthorityDto
{
    public long    Id                 { get; set; }
    public string  Name               { get; set; } = "";
    public string  CertificatePem     { get; set; } = "";
    public string  Subject            { get; set; } = "";
    public string  Sha256Fingerprint  { get; set; } = "";
    public bool	   AdminIsCa	      { get; set; }
    public long    NotAfterUnixMs     { get; set; }
    public long    CreatedUnixMs      { get; set; }
    public bool    IsDefault          { get; set; }
    public int     InstanceCount      { get; set; }
    public int     CredentialCount    { get; set; }
}

public class CreateCertificateAuthorityDto
{
    public string  Name          { get; set; } = "";
    public int	   ValidityDays	 { get; set; }
    public bool    MakeDefault   { get; set; }
}

public class UploadCertificateAuthorityDto
{
    public string  Name             { get; set; } = "";
    public string  CertificatePem   { get; set; } = "";
    public bool    MakeDefault      { get; set; }
    public string? PrivateKeyPem    { get; set; }
}

/// <summary>
/// CertificateAuthorityId is nullable, so a request may omit it. The instance ids, DNS names and IP
/// addresses are lists that default to empty.
/// </summary>
public class ApplyCertificateAuthorityDto
{
    public long?        CertificateAuthorityId   { get; set; }
    public bool         MakeDefault              { get; set; }
    public int          ValidityDays             { get; set; }
    public List<long>   InstanceIds              { get; set; } = new();
    public List<string> DnsNames                 { get; set; } = new();
    public List<string> IpAddresses              { get; set; } = new();
}

/// <summary>
/// Result is initialized, so a new instance never starts with a null Result.
/// </summary>
public class ApplyCertificateAuthorityResultDto
{
    public long   InstanceId   { get; set; }
    public string InstanceName { get; set; } = "";
    public CertificateActionResultDto Result { get; set; } = new();
}

public class GrpcSecurityActionResultDto
{
    public bool Success { get; set; }
    public string Error { get; set; }
}

/// <summary>
/// Conversions from the core's protobuf messages. Enum fields are cast by number, so a value with
/// no named member in the model enum passes through as that number instead of throwing.
/// </summary>
public static class GrpcAuthDtoExtensions
{
    public static GrpcAuthPrincipalDto ToDto(this AuthPrincipal principal)
    {
        return new GrpcAuthPrincipalDto
        {
            Kind              = (GrpcAuthPrincipalKind)principal.Kind,
            Id                = principal.Id,
            Name              = principal.Name,
            Role              = (GrpcAuthRole)principal.Role,
            CertificateSerial = principal.CertificateSerial,
            Uri               = principal.Uri
        };
    }

    /// <summary>
    /// Service and Call are split from the method path; a method name that does not look like
    /// /Package.Service/Method is shown whole rather than half-split.
    /// </summary>
    public static ActiveGrpcStreamDto ToDto(this ActiveRpcStream stream)
    {
        // TrimStart removes every leading slash, so "/pkg.Audio/Stream" becomes
        // "pkg.Audio/Stream".
        string path    = stream.Method.TrimStart('/');
        // The last slash splits service from call; in the example it is at index 9.
        int    slash   = path.LastIndexOf('/');

        // With no slash the service is empty; in the example it is "pkg.Audio".
        string service = slash < 0 ? "" : path[..slash];
        // Only the part after the last dot is kept as Service, dropping the package: dot is 3,
        // giving "Audio".
        int    dot     = service.LastIndexOf('.');

        // Call takes what follows the slash, "Stream" in the example. A method such as "Ping" with
        // no slash gives an empty Service and Call "Ping". Caller stays null when the stream
        // carries no principal.
        return new ActiveGrpcStreamDto
        {
            Id       = stream.Id,
            Method   = stream.Method,
            Service  = dot < 0 ? service : service[(dot + 1)..],
            Call     = slash < 0 ? path : path[(slash + 1)..],
            Type     = (GrpcStreamType)stream.Type,
            Peer     = stream.Peer,
            Caller   = stream.Caller?.ToDto(),
            Transport = stream.Transport,
            Address  = stream.Address,
            Port     = stream.Port,
            StartedUnixMs = stream.StartedUnixMs,
            MessagesSent  = stream.MessagesSent,
            MessagesReceived = stream.MessagesReceived
        };
    }

    /// <summary>
    /// Supported is fixed to true. Streams are sorted oldest first by StartedUnixMs, with Id
    /// breaking ties, so two streams started in the same millisecond with ids 7 and 4 list as 4
    /// then 7.
    /// </summary>
    public static ActiveGrpcStreamsDto ToDto(this ListActiveRpcStreamsResponse response)
    {
        return new ActiveGrpcStreamsDto
        {
            Supported = true,
            SampledUnixMs = response.SampledUnixMs,
            Streams = response.Streams.Select(s => s.ToDto())
                .OrderBy(s => s.StartedUnixMs).ThenBy(s => s.Id).ToList()
        };
    }

    /// <summary>
    /// IsAdminKey is true only when adminKeyId is non-null and equals this key's Id, so passing
    /// null marks no key as the admin key.
    /// </summary>
    public static GrpcApiKeyInfoDto ToDto(this ApiKeyInfo info, string adminKeyId)
    {
        return new GrpcApiKeyInfoDto
        {
            Id            = info.Id,
            Name          = info.Name,
            Role          = (GrpcAuthRole)info.Role,
            CreatedUnixMs = info.CreatedUnixMs,
            ExpiresUnixMs = info.ExpiresUnixMs,
            LastUsedUnixMs = info.LastUsedUnixMs,
            Revoked       = info.Revoked,
            IsAdminKey    = adminKeyId != null && info.Id == adminKeyId
        };
    }

    /// <summary>
    /// Reachable and Supported are fixed to true whatever the status holds.
    /// </summary>
    public static CoreAuthStatusDto ToDto(this AuthStatus status)
    {
        var dto = new CoreAuthStatusDto
        {
            Reachable       = true,
            Supported       = true,
            Mode            = (GrpcAuthMode)status.Mode,
            CoreId		  = status.CoreId,
            Tls             = status.Tls,
            LocalSocketPath = status.LocalSocketPath,
            ActiveApiKeys   = status.ActiveApiKeys,
            Caller          = status.Caller?.ToDto()
        };
        dto.TokenLifetimeSeconds = status.TokenLifetimeSeconds;
        dto.ClientCertificateLifetimeSeconds = status.ClientCertificateLifetimeSeconds;
        dto.WouldRefuseCount = status.WouldRefuseCount;
        dto.BadCredentialCount = status.BadCredentialCount;
        dto.ClientCertificates = status.ClientCertificates;
        dto.CoreUri = status.CoreUri;
        // Each Permission is turned into the GrpcPermission of the same number, one for one in the
        // same order.
        dto.CallerPermissions = status.CallerPermissions.Select(p => (GrpcPermission)p).ToList();
        // The null-conditional means a missing controller yields a null AdminId, which
        // IsNullOrEmpty treats as absent, so status.Controller.ToDto is never reached with a null
        // controller.
        dto.Controller = string.IsNullOrEmpty(status.Controller?.AdminId) ? null : status.Controller.ToDto();
        // Each trusted CA becomes a TrustedCaDto holding only Subject and Sha256, in the core's
        // order, and its ownership fields keep their defaults.
        dto.TrustedCas = status.TrustedCas
            .Select(ca => new TrustedCaDto { Subject = ca.Subject, Sha256 = ca.Sha256 })
            .ToList();
        return dto;
    }

    /// <summary>
    /// Copies the seven controller fields the message carries; see CoreControllerDto for the three
    /// it leaves unset.
    /// </summary>
    public static CoreControllerDto ToDto(this ControllerInfo controller)
    {
        return new CoreControllerDto
        {
            AdminId         = controller.AdminId,
            AdminName       = controller.AdminName,
            AdminUrl        = controller.AdminUrl,
            Contact         = controller.Contact,
            CaFingerprints  = controller.CaSha256.ToList(),
            SetUnixMs       = controller.SetUnixMs,
            SetBy           = controller.SetBy
        };
    }

    /// <summary>
    /// Plain field copy of a revoked certificate's serial, note and revocation time.
    /// </summary>
    public static RevokedCertificateDto ToDto(this RevokedCertificate certificate)
    {
        return new RevokedCertificateDto
        {
            Serial        = certificate.Serial,
            Note          = certificate.Note,
            RevokedUnixMs = certificate.RevokedUnixMs
        };
    }
}

/// <summary>
/// NotAfter is carried as text, unlike the Unix-millisecond times in the other DTOs.
/// </summary>
public class StreamPartnerDto {
    public string Fingerprint { get; set; } = "";
    public string Subject { get; set; } = "";
    public string NotAfter { get; set; } = "";
    public string Pem { get; set; } = "";
}

/// <summary>
/// Partners are sent as a list of PEM texts that defaults to empty.
/// </summary>
public class SetStreamPartnersDto {
    public List<string> CertificatePems { get; set; } = new();
}

public class StreamPartnersResultDto {
    public bool Success { get; set; }
    public string? Error { get; set; }
    public List<StreamPartnerDto> Partners { get; set; } = new();
}

/// <summary>
/// One API key a core holds for someone: Admin's own key or a credential's, shown masked.
/// </summary>
public class CoreApiKeyDto
{
    public string  Id                { get; set; } = "";
    public long    InstanceId        { get; set; }
    public string  InstanceName      { get; set; } = "";
    public string  Owner             { get; set; } = "";
    /// <summary>
    /// Role and Source are plain strings here, unlike the enum Role of GrpcApiKeyInfoDto.
    /// </summary>
    public string  Role              { get; set; } = "";
    public string  Source            { get; set; } = "";
    public string? KeyId             { get; set; }
    public string  MaskedKey         { get; set; } = "";
    /// <summary>
    /// This time is nullable, unlike the other Unix-millisecond times, so a missing value is
    /// distinct from zero.
    /// </summary>
    public long?   ProvisionedUnixMs { get; set; }
    public string? LastError         { get; set; }
}
