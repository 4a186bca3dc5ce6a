/*
 * Converts web panel settings, status and action results between the protobuf messages and the
 * DTOs the web server exposes. Settings go both ways: ToDto turns each unset optional proto field
 * into null, and ToProto sets only the fields whose DTO value is non-null, so a partial update
 * leaves the other fields unset. Status and action responses go only from proto to DTO, with empty
 * proto strings surfaced as null.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using ValbeLia.Protos;
using ValbeLia.Services.WebPanel;

namespace ValbeLia.WebServer.DataTransferObjects;

public static class WebPanelDtoExtensions
{
    /// <summary>
    /// Each Has* check keeps field presence: an unset port reads as null rather than 0, and an
    /// unset flag reads as null rather than false, so the client can tell "not configured" from an
    /// explicit default.
    /// </summary>
    public static WebPanelSettingsDto ToDto(this WebPanelSettings s) => new()
    {
        Enabled                    = s.HasEnabled                    ? s.Enabled                    : null,
        WebPort                    = s.HasWebPort                    ? s.WebPort                    : null,
        WebRtcUdpPort              = s.HasWebrtcUdpPort              ? s.WebrtcUdpPort              : null,
        HttpRedirectPort           = s.HasHttpRedirectPort           ? s.HttpRedirectPort           : null,
        BindAddress                = s.HasBindAddress                ? s.BindAddress                : null,
        CertificateFile            = s.HasCertificateFile            ? s.CertificateFile            : null,
        PrivateKeyFile             = s.HasPrivateKeyFile             ? s.PrivateKeyFile             : null,
        WebRtcAdvertisedAddresses  = s.HasWebrtcAdvertisedAddresses  ? s.WebrtcAdvertisedAddresses  : null,
        WebRtcAdvertiseLocalAddresses     = s.HasWebrtcAdvertiseLocalAddresses     ? s.WebrtcAdvertiseLocalAddresses     : null,
        WebRtcAdvertiseConnectedAddress   = s.HasWebrtcAdvertiseConnectedAddress   ? s.WebrtcAdvertiseConnectedAddress   : null,
        CallSignalingEnabled              = s.HasCallSignalingEnabled              ? s.CallSignalingEnabled              : null,
        AllowQuameniaTalkConnections          = s.HasAllowAthertalkConnections          ? s.AllowAthertalkConnections          : null,
        AllowBrowserConnections           = s.HasAllowBrowserConnections           ? s.AllowBrowserConnections           : null,
        WebRtcStunServers          = s.HasWebrtcStunServers          ? s.WebrtcStunServers          : null,
        SessionIdleTimeoutSeconds  = s.HasSessionIdleTimeoutS        ? s.SessionIdleTimeoutS        : null,
        SessionHardTimeoutSeconds  = s.HasSessionHardTimeoutS        ? s.SessionHardTimeoutS        : null,
    };

    /// <summary>
    /// Builds a fresh message and copies only non-null values. A null DTO property leaves the proto
    /// field absent, so its Has* flag stays false, and ToDto on the result gives null back for it.
    /// </summary>
    public static WebPanelSettings ToProto(this WebPanelSettingsDto dto)
    {
        var s = new WebPanelSettings();
        if (dto.Enabled                           is { } a1) s.Enabled                   = a1;
        if (dto.WebPort                           is { } a2) s.WebPort                   = a2;
        if (dto.WebRtcUdpPort                     is { } a3) s.WebrtcUdpPort             = a3;
        if (dto.HttpRedirectPort                  is { } a4) s.HttpRedirectPort          = a4;
        // Only the bind address is trimmed; the certificate and key paths are stored as given.
        if (dto.BindAddress                       is { } a5) s.BindAddress               = a5.Trim();
        if (dto.CertificateFile                   is { } cf) s.CertificateFile           = cf;
        if (dto.PrivateKeyFile                    is { } pk) s.PrivateKeyFile            = pk;
        // The advertised-address list is normalized on the way in, so a textarea value such as "a;
        // b\n" is stored as "a,b".
        if (dto.WebRtcAdvertisedAddresses          is { } a6) s.WebrtcAdvertisedAddresses = CleanList(a6);
        if (dto.WebRtcAdvertiseLocalAddresses     is { } a7) s.WebrtcAdvertiseLocalAddresses   = a7;
        if (dto.WebRtcAdvertiseConnectedAddress   is { } a8) s.WebrtcAdvertiseConnectedAddress = a8;
        if (dto.CallSignalingEnabled              is { } a9) s.CallSignalingEnabled            = a9;
        if (dto.AllowQuameniaTalkConnections          is { } a10) s.AllowAthertalkConnections    = a10;
        if (dto.AllowBrowserConnections           is { } a11) s.AllowBrowserConnections      = a11;
        // STUN servers get the same list normalization as the advertised addresses.
        if (dto.WebRtcStunServers          is { } a12) s.WebrtcStunServers        = CleanList(a12);
        if (dto.SessionIdleTimeoutSeconds  is { } a13) s.SessionIdleTimeoutS      = a13;
        if (dto.SessionHardTimeoutSeconds  is { } a14) s.SessionHardTimeoutS      = a14;
        return s;
    }

    /// <summary>
    /// Accepts commas, newlines, spaces or semicolons as separators, trims each entry and drops
    /// empty ones, then rejoins with plain commas: " a;;b\r\nc " gives "a,b,c", and an input made
    /// only of separators gives an empty string. Because a space also splits, no entry can contain
    /// one.
    /// </summary>
    public static string CleanList(string value) => string.Join(",", value
        .Split([',', '\n', ' ', ';'], StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// State and the certificate Origin and Source are plain numeric casts, so they map correctly
    /// only while the proto and DTO enums share numeric values. Empty error strings and an empty
    /// certificate file become null, a missing Certificate message yields a null Certificate DTO,
    /// and RestartRequired is copied into a new list.
    /// </summary>
    public static WebPanelStatusDto ToDto(this WebPanelStatus s) => new()
    {
        State                 = (WebPanelStateDto)s.State,
        Error                 = string.IsNullOrEmpty(s.Error)              ? null : s.Error,
        Enabled               = s.Enabled,
        Tls                   = s.Tls,
        BindAddress           = s.BindAddress,
        WebPort               = s.WebPort,
        WebRtcUdpPort         = s.WebrtcUdpPort,
        HttpRedirectPort      = s.HttpRedirectPort,
        HttpRedirectError     = string.IsNullOrEmpty(s.HttpRedirectError)   ? null : s.HttpRedirectError,
        StartedAtUnixMs       = s.StartedAtUnixMs,
        Certificate           = s.Certificate == null ? null : new WebPanelCertificateStatusDto
        {
            Origin            = (WebPanelCertificateOriginDto)s.Certificate.Origin,
            Source            = (ValbeLia.Models.Enums.CertificateSource)s.Certificate.Source,
            CertificateFile   = string.IsNullOrEmpty(s.Certificate.CertificateFile) ? null : s.Certificate.CertificateFile,
            Certificate       = s.Certificate.Certificate?.ToDto(),
            HasOwnCertificate = s.Certificate.HasOwnCertificate,
            Error             = string.IsNullOrEmpty(s.Certificate.Error) ? null : s.Certificate.Error,
        },
        BrowserConnections    = s.BrowserConnections,
        AuthenticatedConnections = s.AuthenticatedConnections,
        UnlicensedConnections = s.UnlicensedConnections,
        MonitorConnections    = s.MonitorConnections,
        PendingConnections    = s.PendingConnections,
        RelayedConnections    = s.RelayedConnections,
        Sessions              = s.Sessions,
        Users                 = s.Users,
        Roles                 = s.Roles,
        RestartRequired       = [.. s.RestartRequired],
    };

    /// <summary>
    /// Success is true only for SystemActionStatus.Success, and every other status reads as
    /// failure. Status is null when the response carries no panel status, and an empty error or CA
    /// certificate PEM becomes null.
    /// </summary>
    public static WebPanelActionResultDto ToDto(this WebPanelActionResponse r) => new()
    {
        Success        = r.Status == SystemActionStatus.Success,
        Error          = string.IsNullOrEmpty(r.Error) ? null : r.Error,
        Warnings       = [.. r.Warnings],
        Status         = r.WebPanelStatus?.ToDto(),
        CaCertificatePem = string.IsNullOrEmpty(r.CaCertificatePem) ? null : r.CaCertificatePem,
    };
}
