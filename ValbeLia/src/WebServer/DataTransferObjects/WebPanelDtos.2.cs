/*
 * Web panel settings, status, certificate, Let's Encrypt and issue shapes, plus extension methods
 * that convert settings, status and action responses between protobuf messages and these DTOs.
 * Settings act as partial updates: every DTO field is nullable, ToDto turns an unset protobuf
 * field into null, and ToProto assigns only the non-null fields. A round trip therefore keeps the
 * difference between unset and default. The status and action conversions turn empty protobuf
 * strings into null and copy repeated fields into new lists, so the DTOs share no collections with
 * the messages.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelSettingsDto
{
	/// <summary>The on/off switch for the Web Panel. Null leaves the field unchanged.</summary>
	public bool? Enabled { get; set; }

	public long? WebPort { get; set; }

	public long? WebRtcUdpPort { get; set; }

	public string? BindAddress { get; set; }

	public string? CertificateFile { get; set; }

	public string? PrivateKeyFile { get; set; }

	public string? WebRtcAdvertisedAddresses { get; set; }

	public bool? WebRtcAdvertiseLocalAddresses { get; set; }

	public bool? WebRtcAdvertiseConnectedAddress { get; set; }

	public bool? CallSignalingEnabled { get; set; }

	public bool? AllowAtherTalkConnections { get; set; }

	public bool? AllowBrowserConnections { get; set; }

	public string? WebRtcStunServers { get; set; }

	public long? SessionIdleTimeoutSeconds { get; set; }

	public long? SessionHardTimeoutSeconds { get; set; }
}

public class WebPanelCertificateStatusDto
{
	public WebPanelCertificateOriginDto Origin { get; set; }
	public CertificateSource Source { get; set; }
	public string? CertificateFile { get; set; }
	public CertificateDetailsDto? Certificate { get; set; }
	public bool HasOwnCertificate { get; set; }
	public string? Error { get; set; }
}

public class WebPanelStatusDto
{
	/// <summary>
	/// State is cast from the protobuf enum by numeric value, so both enums must keep matching
	/// numbers; Origin in the certificate block works the same way.
	/// </summary>
	public WebPanelStateDto State { get; set; }

	public string? Error { get; set; }

	public bool Enabled { get; set; }

	public bool Tls { get; set; }

	public string? BindAddress { get; set; }

	public long WebPort { get; set; }

	public long WebRtcUdpPort { get; set; }

	public long StartedAtUnixMs { get; set; }

	public WebPanelCertificateStatusDto? Certificate { get; set; }

	/// <summary>
	/// Connection and count fields are uint, so they cannot go negative.
	/// </summary>
	public uint BrowserConnections { get; set; }

	public uint AuthenticatedConnections { get; set; }

	public uint UnlicensedConnections { get; set; }

	public uint MonitorConnections { get; set; }

	public uint PendingConnections { get; set; }

	public uint Sessions { get; set; }

	public uint Users { get; set; }

	public uint Roles { get; set; }

	/// <summary>
	/// RestartRequired starts as an empty list, so a status built without conversion still has a
	/// list to read.
	/// </summary>
	public List<string> RestartRequired { get; set; } = new List<string>();
}

public class WebPanelExposureDto
{
	public bool ExposedToInternet { get; set; }

	public string? PublicHostname { get; set; }
}

public class LetsEncryptPendingDto
{
	public string TxtName { get; set; }

	public string TxtValue { get; set; }

	public long CreatedUnixMs { get; set; }
	/// <summary>
	/// ExpiresUnixMs is nullable while CreatedUnixMs is not, so a pending entry may have no expiry.
	/// </summary>
	public long? ExpiresUnixMs { get; set; }
	public bool Staging { get; set; }

	public string Hostname { get; set; } = "";
}

public class LetsEncryptStateDto
{
	public string? Email { get; set; }
	public bool Staging { get; set; }
	public LetsEncryptPendingDto? Pending { get; set; }
	public string? IssuedHostname { get; set; }
	public long? IssuedUnixMs { get; set; }
	public long? IssuedNotAfterUnixMs { get; set; }
	public bool IssuedStaging { get; set; }
	public bool InUse { get; set; }
	public string? LastError { get; set; }
	public long? LastErrorUnixMs { get; set; }
}

public class WebPanelIssueDto
{
	public string Code { get; set; } = "";

	public WebPanelIssueLevel Level { get; set; }

	public int? Days { get; set; }

	public string? Hostname { get; set; }

	public string? Detail { get; set; }
}

public class WebPanelDto
{
	public long InstanceId { get; set; }
	public bool Reachable { get; set; }
	public string? Error { get; set; }

	/// <summary>
	/// Supported starts true, and Exposure and LetsEncrypt start as empty objects, so on a new
	/// instance only Settings, Status and Error can be null.
	/// </summary>
	public bool Supported { get; set; } = true;

	public WebPanelSettingsDto? Settings { get; set; }
	public WebPanelStatusDto? Status { get; set; }
	public WebPanelExposureDto Exposure { get; set; } = new();
	public LetsEncryptStateDto LetsEncrypt { get; set; } = new();

	public List<WebPanelIssueDto> Issues { get; set; } = new List<WebPanelIssueDto>();
}

public class WebPanelActionResultDto
{
	public bool Success { get; set; }
	public string? Error { get; set; }
	public WebPanelStatusDto? Status { get; set; }
	public List<string> Warnings { get; set; } = new List<string>();

	public string? CaCertificatePem { get; set; }
}

public class SetWebPanelEnabledDto
{
	public bool Enabled { get; set; }
}

public class IssueWebPanelCertificateDto
{
	public long CertificateAuthorityId { get; set; }
	/// <summary>
	/// DnsNames and IpAddresses start empty; ValidityDays has no range check and is 0 if omitted.
	/// </summary>
	public List<string> DnsNames { get; set; } = new List<string>();
	public List<string> IpAddresses { get; set; } = new List<string>();
	public int ValidityDays { get; set; }
}

public class StartLetsEncryptDto
{
	public string? Hostname { get; set; }
	public string? Email { get; set; }
	public bool Staging { get; set; }
}

public class LetsEncryptDnsCheckDto
{
	/// <summary>
	/// Answered and Matches are separate flags, so a check can report a reply whose Values do not
	/// match.
	/// </summary>
	public bool Answered { get; set; }

	public bool Matches { get; set; }

	public List<string> Values { get; set; } = new List<string>();
	public string? Error { get; set; }
}

public class InstanceWebPanelIssuesDto
{
	public long InstanceId { get; set; }
	public string InstanceName { get; set; } = "";
	public List<WebPanelIssueDto> Issues { get; set; } = new List<WebPanelIssueDto>();
	public long CheckedUnixMs { get; set; }
}

public static class WebPanelDtoExtensions
{
	/// <summary>
	/// Each Has* check tells apart a protobuf field that was never set and one set to its default,
	/// so an explicit Enabled = false stays false while an unset Enabled becomes null.
	/// </summary>
	public static WebPanelSettingsDto ToDto(this WebPanelSettings s) => new WebPanelSettingsDto
	{
		Enabled = s.HasEnabled ? s.Enabled : null,
		WebPort = s.HasWebPort ? s.WebPort : null,
		WebRtcUdpPort = s.HasWebrtcUdpPort ? s.WebrtcUdpPort : null,
		BindAddress = s.HasBindAddress ? s.BindAddress : null,
		CertificateFile = s.HasCertificateFile ? s.CertificateFile : null,
		PrivateKeyFile = s.HasPrivateKeyFile ? s.PrivateKeyFile : null,
		WebRtcAdvertisedAddresses = s.HasWebrtcAdvertisedAddresses ? s.WebrtcAdvertisedAddresses : null,
		WebRtcAdvertiseLocalAddresses = s.HasWebrtcAdvertiseLocalAddresses ? s.WebrtcAdvertiseLocalAddresses : null,
		WebRtcAdvertiseConnectedAddress = s.HasWebrtcAdvertiseConnectedAddress ? s.WebrtcAdvertiseConnectedAddress : null,
		CallSignalingEnabled = s.HasCallSignalingEnabled ? s.CallSignalingEnabled : null,
		AllowAtherTalkConnections = s.HasAllowAthertalkConnections ? s.AllowAthertalkConnections : null,
		AllowBrowserConnections = s.HasAllowBrowserConnections ? s.AllowBrowserConnections : null,
		WebRtcStunServers = s.HasWebrtcStunServers ? s.WebrtcStunServers : null,
		SessionIdleTimeoutSeconds = s.HasSessionIdleTimeoutS ? s.SessionIdleTimeoutS : null,
		SessionHardTimeoutSeconds = s.HasSessionHardTimeoutS ? s.SessionHardTimeoutS : null,
	};

	/// <summary>
	/// Builds a protobuf message with only the non-null DTO fields assigned, so a DTO holding just
	/// WebPort = 8443 yields a message in which only WebPort is set and every other field stays
	/// unset.
	/// </summary>
	public static WebPanelSettings ToProto(this WebPanelSettingsDto dto)
	{
		WebPanelSettings result = new WebPanelSettings();
		// The is-pattern matches only when the nullable holds a value, and it unwraps that value
		// in the same step.
		if (dto.Enabled is bool enabled)                 result.Enabled                           = enabled;
		if (dto.WebPort is long port)                    result.WebPort                           = port;
		if (dto.WebRtcUdpPort is long udpPort)           result.WebrtcUdpPort                     = udpPort;
		// Only the bind address is trimmed; the certificate and key paths pass through exactly as
		// sent.
		if (dto.BindAddress != null)                     result.BindAddress                       = dto.BindAddress.Trim();
		if (dto.CertificateFile != null)                 result.CertificateFile                   = dto.CertificateFile;
		if (dto.PrivateKeyFile != null)                  result.PrivateKeyFile                    = dto.PrivateKeyFile;
		// CleanList turns "one, two;three" into "one,two,three". With Windows line endings,
		// "a\r\nb" splits on the newline into "a\r" and "b", and trimming removes the carriage
		// return to give "a,b". Input made only of separators becomes an empty string, which is
		// still assigned, so the field counts as set.
		if (dto.WebRtcAdvertisedAddresses != null)       result.WebrtcAdvertisedAddresses         = CleanList(dto.WebRtcAdvertisedAddresses);
		if (dto.WebRtcAdvertiseLocalAddresses is bool a) result.WebrtcAdvertiseLocalAddresses     = a;
		if (dto.WebRtcAdvertiseConnectedAddress is bool c) result.WebrtcAdvertiseConnectedAddress = c;
		if (dto.CallSignalingEnabled is bool sig)        result.CallSignalingEnabled              = sig;
		if (dto.AllowAtherTalkConnections is bool allowTalk) result.AllowAthertalkConnections     = allowTalk;
		if (dto.AllowBrowserConnections is bool allowBrowser) result.AllowBrowserConnections      = allowBrowser;
		if (dto.WebRtcStunServers != null)               result.WebrtcStunServers                 = CleanList(dto.WebRtcStunServers);
		if (dto.SessionIdleTimeoutSeconds is long idle)  result.SessionIdleTimeoutS               = idle;
		if (dto.SessionHardTimeoutSeconds is long hard)  result.SessionHardTimeoutS               = hard;
		return result;
	}

	/// <summary>Splits a list separated by commas, newlines, spaces or semicolons, dropping blanks, and joins it with commas.</summary>
	public static string CleanList(string value) =>
		string.Join(",", value.Split(new[] { ',', '\n', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

	/// <summary>
	/// Empty Error and CertificateFile strings become null, and the certificate block is built only
	/// when the message has one, with its details converted only if present. BindAddress is copied
	/// without that check, so an empty address stays empty.
	/// </summary>
	public static WebPanelStatusDto ToDto(this WebPanelStatus s) => new WebPanelStatusDto
	{
		State = (WebPanelStateDto)s.State,
		Error = string.IsNullOrEmpty(s.Error) ? null : s.Error,
		Enabled = s.Enabled,
		Tls = s.Tls,
		BindAddress = s.BindAddress,
		WebPort = s.WebPort,
		WebRtcUdpPort = s.WebrtcUdpPort,
		StartedAtUnixMs = s.StartedAtUnixMs,
		Certificate = s.Certificate is null ? null : new WebPanelCertificateStatusDto
		{
			Origin = (WebPanelCertificateOriginDto)s.Certificate.Origin,
			Source = s.Certificate.Source,
			CertificateFile = string.IsNullOrEmpty(s.Certificate.CertificateFile) ? null : s.Certificate.CertificateFile,
			Certificate = s.Certificate.Certificate?.ToDto(),
			HasOwnCertificate = s.Certificate.HasOwnCertificate,
			Error = string.IsNullOrEmpty(s.Certificate.Error) ? null : s.Certificate.Error,
		},
		BrowserConnections = s.BrowserConnections,
		AuthenticatedConnections = s.AuthenticatedConnections,
		UnlicensedConnections = s.UnlicensedConnections,
		MonitorConnections = s.MonitorConnections,
		PendingConnections = s.PendingConnections,
		Sessions = s.Sessions,
		Users = s.Users,
		Roles = s.Roles,
		RestartRequired = s.RestartRequired.ToList(),
	};

	/// <summary>
	/// Success is true only for SystemActionStatus.Success, so every other status reads as failure.
	/// Empty Error and CaCertificatePem become null, and the embedded status is converted only when
	/// present.
	/// </summary>
	public static WebPanelActionResultDto ToDto(this WebPanelActionResponse r) => new WebPanelActionResultDto
	{
		Success = r.Status == SystemActionStatus.Success,
		Error = string.IsNullOrEmpty(r.Error) ? null : r.Error,
		Warnings = r.Warnings.ToList(),
		Status = r.WebPanelStatus?.ToDto(),
		CaCertificatePem = string.IsNullOrEmpty(r.CaCertificatePem) ? null : r.CaCertificatePem,
	};
}
