using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Persisted host configuration. Mutable setters on every member: the WebUI reads this object from the
/// configuration endpoint, edits it locally, and sends it back (null = do not change) on the apply
/// endpoint. Optional numbers are <c>long</c> to match the protocol bindings.
/// </summary>
public class WebPanelSettingsDto
{
    /// <summary>
    /// Whether the console is enabled.
    /// </summary>
    public bool? Enabled { get; set; }

    /// <summary>
    /// HTTP(S) console port.
    /// </summary>
    public long? WebPort { get; set; }

    /// <summary>
    /// Session UDP port.
    /// </summary>
    public long? WebRtcUdpPort { get; set; }

    /// <summary>
    /// HTTP-to-HTTPS redirect port.
    /// </summary>
    public long? HttpRedirectPort { get; set; }

    /// <summary>
    /// Console bind address.
    /// </summary>
    public string? BindAddress { get; set; }

    /// <summary>
    /// Own certificate file path.
    /// </summary>
    public string? CertificateFile { get; set; }

    /// <summary>
    /// Own certificate private key file path.
    /// </summary>
    public string? PrivateKeyFile { get; set; }

    /// <summary>
    /// Addresses advertised in WebRTC candidates.
    /// </summary>
    public string? WebRtcAdvertisedAddresses { get; set; }

    /// <summary>
    /// Enumerate local interface addresses when choosing WebRTC candidates.
    /// </summary>
    public bool? WebRtcAdvertiseLocalAddresses { get; set; }

    /// <summary>
    /// Add the interface address HTTPS peers connected from as a WebRTC candidate.
    /// </summary>
    public bool? WebRtcAdvertiseConnectedAddress { get; set; }

    /// <summary>
    /// Whether the console and QUAMENIATalk native clients may establish and maintain web sessions.
    /// </summary>
    public bool? CallSignalingEnabled { get; set; }

    /// <summary>
    /// Allows QUAMENIATalk to establish new web sessions and maintain existing ones.
    /// </summary>
    public bool? AllowQuameniaTalkConnections { get; set; }

    /// <summary>
    /// Allows browsers to establish new web sessions and maintain existing ones.
    /// </summary>
    public bool? AllowBrowserConnections { get; set; }

    /// <summary>
    /// STUN servers offered to session peers.
    /// </summary>
    public string? WebRtcStunServers { get; set; }

    /// <summary>
    /// Idle time after which a call is ended.
    /// </summary>
    public long? SessionIdleTimeoutSeconds { get; set; }

    /// <summary>
    /// Hard maximum call duration.
    /// </summary>
    public long? SessionHardTimeoutSeconds { get; set; }
}

/// <summary>
/// Certificate currently served.
/// </summary>
public class WebPanelCertificateStatusDto
{
    /// <summary>
    /// Where the served certificate comes from.
    /// </summary>
    public WebPanelCertificateOriginDto Origin { get; set; }

    /// <summary>
    /// The configured certificate source.
    /// </summary>
    public ValbeLia.Models.Enums.CertificateSource Source { get; set; }

    /// <summary>
    /// Own certificate file path the host resolved.
    /// </summary>
    public string? CertificateFile { get; set; }

    /// <summary>
    /// The served certificate; null when the host has no certificate yet.
    /// </summary>
    public CertificateDetailsDto? Certificate { get; set; }

    /// <summary>
    /// True when the host holds its own certificate.
    /// </summary>
    public bool HasOwnCertificate { get; set; }

    /// <summary>
    /// Why the host's own certificate could not be used, if it failed.
    /// </summary>
    public string? Error { get; set; }
}

/// <summary>
/// Host state plus certificate.
/// </summary>
public class WebPanelStatusDto
{
    /// <summary>
    /// The console server state.
    /// </summary>
    public WebPanelStateDto State { get; set; }

    /// <summary>
    /// The startup error, if the console failed to start.
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// Whether the console server is enabled.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Whether the console serves TLS.
    /// </summary>
    public bool Tls { get; set; }

    /// <summary>
    /// The console bind address; empty binds all addresses.
    /// </summary>
    public string? BindAddress { get; set; }

    /// <summary>
    /// Console port in use.
    /// </summary>
    public long WebPort { get; set; }

    /// <summary>
    /// Session UDP port in use.
    /// </summary>
    public long WebRtcUdpPort { get; set; }

    /// <summary>
    /// HTTP-to-HTTPS redirect listener port, 0 when none is configured.
    /// </summary>
    public long HttpRedirectPort { get; set; }

    /// <summary>
    /// Why the HTTP-to-HTTPS redirect listener failed, null when it is running or not configured.
    /// </summary>
    public string? HttpRedirectError { get; set; }

    /// <summary>
    /// When the host last started, Unix ms; 0 when never.
    /// </summary>
    public long StartedAtUnixMs { get; set; }

    /// <summary>
    /// Server certificate currently served.
    /// </summary>
    public WebPanelCertificateStatusDto? Certificate { get; set; }

    /// <summary>
    /// WebSocket connections (browsers and native clients).
    /// </summary>
    public uint BrowserConnections { get; set; }

    /// <summary>
    /// Authenticated connections, including unlicensed ones.
    /// </summary>
    public uint AuthenticatedConnections { get; set; }

    /// <summary>
    /// Authenticated connections without a licence seat.
    /// </summary>
    public uint UnlicensedConnections { get; set; }

    /// <summary>
    /// Connections on the read-only monitor subscription.
    /// </summary>
    public uint MonitorConnections { get; set; }

    /// <summary>
    /// Connections awaiting authentication.
    /// </summary>
    public uint PendingConnections { get; set; }

    /// <summary>
    /// Relayed calls, both directions.
    /// </summary>
    public uint RelayedConnections { get; set; }

    /// <summary>
    /// Live sessions.
    /// </summary>
    public uint Sessions { get; set; }

    /// <summary>
    /// Persisted panel users.
    /// </summary>
    public uint Users { get; set; }

    /// <summary>
    /// Persisted session roles.
    /// </summary>
    public uint Roles { get; set; }

    /// <summary>
    /// Options that changed but take effect after the next restart, named for the client instead of as
    /// protocol setting names.
    /// </summary>
    public List<string> RestartRequired { get; set; } = [];
}

/// <summary>
/// The host's network exposure, serialised to the <c>exposedToInternet</c> and <c>publicHostname</c>
/// members.
/// </summary>
public class WebPanelExposureDto
{
    /// <summary>
    /// True when the instance's web panel may be reached from the internet.
    /// </summary>
    public bool ExposedToInternet { get; set; }

    /// <summary>
    /// Public host name the instance's web panel is reachable under. Null when unset.
    /// </summary>
    public string? PublicHostname { get; set; }
}

/// <summary>
/// The host's pending Let's Encrypt DNS order, with the TXT record still to create.
/// </summary>
public class LetsEncryptPendingDto
{
    /// <summary>
    /// Hostname the order was started for, as entered.
    /// </summary>
    public string Hostname { get; set; } = "";

    /// <summary>
    /// TXT record name.
    /// </summary>
    public string? TxtName { get; set; }

    /// <summary>
    /// TXT record content.
    /// </summary>
    public string? TxtValue { get; set; }

    /// <summary>
    /// When the order was started, Unix ms; 0 when unknown.
    /// </summary>
    public long CreatedUnixMs { get; set; }

    /// <summary>
    /// When the pending authorization expires, Unix ms.
    /// </summary>
    public long? ExpiresUnixMs { get; set; }

    /// <summary>
    /// True when the order is against the Let's Encrypt staging environment.
    /// </summary>
    public bool Staging { get; set; }
}

/// <summary>
/// The host's Let's Encrypt automation state.
/// </summary>
public class LetsEncryptStateDto
{
    /// <summary>
    /// Stored ACME account email.
    /// </summary>
    public string? Email { get; set; }

    /// <summary>
    /// True when the stored account is against the staging environment.
    /// </summary>
    public bool Staging { get; set; }

    /// <summary>
    /// The outstanding DNS order, or null when none is pending.
    /// </summary>
    public LetsEncryptPendingDto? Pending { get; set; }

    /// <summary>
    /// Hostname on the certificate the host was issued, or null when it holds none.
    /// </summary>
    public string? IssuedHostname { get; set; }

    /// <summary>
    /// When the issued certificate was obtained, Unix ms; null when none is held.
    /// </summary>
    public long? IssuedUnixMs { get; set; }

    /// <summary>
    /// When the issued certificate expires, Unix ms; null when none is held.
    /// </summary>
    public long? IssuedNotAfterUnixMs { get; set; }

    /// <summary>
    /// True when the issued certificate came from the staging environment.
    /// </summary>
    public bool IssuedStaging { get; set; }

    /// <summary>
    /// True when the host uses the Let's Encrypt certificate.
    /// </summary>
    public bool InUse { get; set; }

    /// <summary>
    /// The last refresh failure, or null.
    /// </summary>
    public string? LastError { get; set; }

    /// <summary>
    /// When the last refresh failure happened, Unix ms; null when there is none.
    /// </summary>
    public long? LastErrorUnixMs { get; set; }
}

/// <summary>
/// One thing worth telling an administrator about an instance's web panel. The UI renders the message for
/// <see cref="Code"/>.
/// </summary>
public class WebPanelIssueDto
{
    /// <summary>
    /// Stable identifier of the kind of issue.
    /// </summary>
    public string Code { get; set; } = "";

    /// <summary>
    /// Severity of the issue, shown alongside the message the UI renders for Code. Days, Hostname
    /// and Detail are filled in for the codes that use them and stay null otherwise.
    /// </summary>
    public WebPanelIssueLevel Level { get; set; }

    /// <summary>
    /// Days remaining, for certificate expiry codes.
    /// </summary>
    public int? Days { get; set; }

    /// <summary>
    /// Which host name the issue concerns. Null when the issue is about the instance as a whole.
    /// </summary>
    public string? Hostname { get; set; }

    /// <summary>
    /// The underlying error, for display; otherwise null.
    /// </summary>
    public string? Detail { get; set; }
}

/// <summary>
/// Everything the administration console needs about one instance's web panel. Nulls mean the
/// instance did not send that part (see <see cref="Error"/>), so forms start empty instead of with
/// default values.
/// </summary>
public class WebPanelDto
{
    /// <summary>
    /// The instance the web panel belongs to.
    /// </summary>
    public long InstanceId { get; set; }

    /// <summary>
    /// True when the instance supports a web panel, so the caller can show "not supported" instead of
    /// empty forms.
    /// </summary>
    public bool Supported { get; set; } = true;

    /// <summary>
    /// Network exposure of the instance's web panel.
    /// </summary>
    public WebPanelExposureDto Exposure { get; set; } = new();

    /// <summary>
    /// Persisted web panel settings; null when they could not be read.
    /// </summary>
    public WebPanelSettingsDto? Settings { get; set; }

    /// <summary>
    /// Runtime status of the console.
    /// </summary>
    public WebPanelStatusDto? Status { get; set; }

    /// <summary>
    /// The host's Let's Encrypt automation state.
    /// </summary>
    public LetsEncryptStateDto LetsEncrypt { get; set; } = new();

    /// <summary>
    /// Whether the instance could be reached.
    /// </summary>
    public bool Reachable { get; set; }

    /// <summary>
    /// Things about this instance's web panel an administrator should see.
    /// </summary>
    public List<WebPanelIssueDto> Issues { get; set; } = [];

    /// <summary>
    /// Failure reason when <see cref="Reachable"/> is false or a part could not be read.
    /// </summary>
    public string? Error { get; set; }
}

/// <summary>
/// Result of applying a web panel action.
/// </summary>
public class WebPanelActionResultDto
{
    /// <summary>
    /// Whether the action was applied.
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// Failure reason when <see cref="Success"/> is false.
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// Warnings reported for the action.
    /// </summary>
    public List<string> Warnings { get; set; } = [];

    /// <summary>
    /// Host status after the action.
    /// </summary>
    public WebPanelStatusDto? Status { get; set; }

    /// <summary>
    /// PEM text of the certificate that signed a freshly issued certificate, so it can be trusted; null
    /// when nothing was issued.
    /// </summary>
    public string? CaCertificatePem { get; set; }
}

/// <summary>
/// Enables or disables the console.
/// </summary>
public class SetWebPanelEnabledDto
{
    /// <summary>
    /// True to enable the console, false to disable it.
    /// </summary>
    public bool Enabled { get; set; }
}

/// <summary>
/// Issues a host certificate from one of the administration console's certificate authorities.
/// </summary>
public class IssueWebPanelCertificateDto
{
    /// <summary>
    /// Certificate authority to sign with.
    /// </summary>
    public long CertificateAuthorityId { get; set; }

    /// <summary>
    /// DNS names the browsers connect to.
    /// </summary>
    public List<string> DnsNames { get; set; } = [];

    /// <summary>
    /// IP addresses the browsers connect to.
    /// </summary>
    public List<string> IpAddresses { get; set; } = [];

    /// <summary>
    /// Requested validity in days.
    /// </summary>
    public int ValidityDays { get; set; }
}

/// <summary>
/// Starts a Let's Encrypt order.
/// </summary>
public class StartLetsEncryptDto
{
    /// <summary>
    /// Hostname the certificate is issued for.
    /// </summary>
    public string? Hostname { get; set; }

    /// <summary>
    /// ACME account email.
    /// </summary>
    public string? Email { get; set; }

    /// <summary>
    /// True to order against the Let's Encrypt staging environment instead of the production one.
    /// </summary>
    public bool Staging { get; set; }
}

/// <summary>
/// Result of checking a Let's Encrypt DNS record.
/// </summary>
public class LetsEncryptDnsCheckDto
{
    /// <summary>
    /// True when the resolver returned at least one answer for the record.
    /// </summary>
    public bool Answered { get; set; }

    /// <summary>
    /// True when one of the answers matches the expected value.
    /// </summary>
    public bool Matches { get; set; }

    /// <summary>
    /// The values the resolver returned.
    /// </summary>
    public List<string> Values { get; set; } = [];

    /// <summary>
    /// Why the check could not be made, if it could not.
    /// </summary>
    public string? Error { get; set; }
}

/// <summary>
/// One instance's web panel issues.
/// </summary>
public class InstanceWebPanelIssuesDto
{
    /// <summary>
    /// The instance the issues are about.
    /// </summary>
    public long InstanceId { get; set; }

    /// <summary>
    /// The instance's name.
    /// </summary>
    public string InstanceName { get; set; } = "";

    /// <summary>
    /// What is wrong; empty when nothing is.
    /// </summary>
    public List<WebPanelIssueDto> Issues { get; set; } = [];

    /// <summary>
    /// When the instance was asked, Unix ms.
    /// </summary>
    public long CheckedUnixMs { get; set; }
}
