using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>Per-user SIP account. Each row drives one per-user
    /// SIP endpoint on the delegate.</summary>
public class SipAccountModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>Caller-stable per-account session id. The caller supplies the value
    /// (no service-side generator).</summary>
    [Required]
    public required uint SessionId { get; set; }

    /// <summary>Local SIP port for this account.</summary>
    public int Port { get; set; }

    /// <summary>The username (without domain). Required.</summary>
    [Required, MaxLength(200)]
    public required string Username { get; set; } = string.Empty;

    /// <summary>The authentication / AOR password. Write-only on the wire
    /// (read responses redact it).</summary>
    [MaxLength(200)]
    public string Password { get; set; } = string.Empty;

    /// <summary>Optional friendly display name. Empty is rendered as Username on the delegate.</summary>
    [MaxLength(200)]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>The per-user domain / Address-of-Record host. Required.</summary>
    [Required, MaxLength(200)]
    public required string Domain { get; set; } = string.Empty;

    /// <summary>The transport scheme to use for this account. Required —
    /// operators must pick one explicit scheme.</summary>
    [Required, MaxLength(20)]
    public required string TransportProtocol { get; set; } = "Udp";

    /// <summary>Mark as AUTO-ANSWER.</summary>
    public bool AutoAnswer { get; set; }

    /// <summary>When true, <see cref="AllowList"/> is enforced strictly.</summary>
    public bool StrictAllowList { get; set; }

    /// <summary>When true, the account still runs its endpoint (so it is a callable
    /// destination and inbound calls are screened against the AllowList) but skips the
    /// SIP-level REGISTER with the upstream registrar. Default
    /// false to preserve the historical (register) shape for user accounts.</summary>
    public bool SkipRegistration { get; set; }

    /// <summary>Single outbound proxy as <c>host[:port]</c> (IPv4 / IPv6 /
    /// hostname + optional port, no scheme prefix). Empty routes via the registrar.</summary>
    [MaxLength(500)]
    public string OutboundProxy { get; set; } = string.Empty;

    /// <summary>The FQDN allow list (opaque strings; empty = allow-all).</summary>
    public List<string> AllowList { get; set; } = new();

    /// <summary>Per-endpoint enable. When false the endpoint builder skips this
    /// account on delegate-start so the UAS never binds and no REGISTER is sent.
    /// Persistent operator intent; sibling of <see cref="DisabledByLicense"/> which
    /// acts as an independent override.</summary>
    public bool Enabled { get; set; } = true;

    /// <summary>FK back to the owning row.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>Disabled by license status.</summary>
    public bool DisabledByLicense { get; set; }
}
