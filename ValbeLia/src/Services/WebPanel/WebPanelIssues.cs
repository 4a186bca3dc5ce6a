using System.Net;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// Turns a fetched <see cref="WebPanelStatusDto"/> into the warnings that make an unsafe
/// or broken panel visible, including certificate expiry. Pure, no I/O, so it stays
/// trivially testable.
/// </summary>
public static class WebPanelIssues
{
    public const int ExpiryWarningDays = 30;
    public const int ExpiryAlertDays = 7;
    private const long DayMs = 86_400_000L;

    /// <param name="profile">Our own view of the panel (activation/order state). Shown issues
    /// that only exist locally — a pending LetsEncrypt order — come from here.</param>
    public static List<WebPanelIssueDto> Evaluate(WebPanelStatusDto status, WebPanelSettingsDto? settings,
        Models.InstanceWebPanelModel? profile, long nowUnixMs)
    {
        var issues = new List<WebPanelIssueDto>();

        // This comes before the Disabled return because a pending order is known only locally and
        // is worth showing even while the panel is off.
        if (profile?.PendingOrderUrl != null)
            Add("letsEncryptPending", WebPanelIssueLevel.Notice, hostname: profile.PendingHostname);

        if (status == null || status.State == WebPanelStateDto.Disabled)
            return issues;

        switch (status.State)
        {
            case WebPanelStateDto.Failed:
                Add("failed", WebPanelIssueLevel.Alert, detail: status.Error);
                break;
            case WebPanelStateDto.NoTls:
                Add("noTls", WebPanelIssueLevel.Alert, detail: status.Error);
                break;
            case WebPanelStateDto.Unavailable:
                Add("unavailable", WebPanelIssueLevel.Warning, detail: status.Error);
                break;
        }

        var cert = status.Certificate;
        var details = cert?.Certificate;

        if (cert?.Error != null)
            Add("certificateError", WebPanelIssueLevel.Warning, detail: cert.Error);

        if (details != null)
        {
            var msLeft = details.NotAfterUnixMs - nowUnixMs;
            // Partial days round up. For example, 36 hours left gives 1.5, which becomes 2 days,
            // and 1 ms left gives 1 day.
            var daysLeft = (int)Math.Ceiling(msLeft / (double)DayMs);

            // A zero or negative remainder counts as expired, so "expiring" is only reported with
            // at least 1 day.
            if (msLeft <= 0)
                Add("expired", WebPanelIssueLevel.Alert, detail: details.Subject);
            else if (daysLeft <= ExpiryAlertDays)
                Add("expiring", WebPanelIssueLevel.Alert, daysLeft, detail: details.Subject);
            else if (daysLeft <= ExpiryWarningDays)
                Add("expiring", WebPanelIssueLevel.Warning, daysLeft, detail: details.Subject);

            // This is checked separately from expiry, so a certificate can be both expiring and
            // not yet valid.
            if (details.NotBeforeUnixMs > nowUnixMs)
                Add("notYetValid", WebPanelIssueLevel.Warning, detail: details.Subject);

            // A staging certificate can look healthy in every other respect; the browser
            // only reports an untrusted issuer.
            if (profile?.IssuedStaging == true && profile.IssuedFingerprint != null &&
                string.Equals(profile.IssuedFingerprint, details.Sha256Fingerprint, StringComparison.OrdinalIgnoreCase))
            {
                Add("stagingCertificate", WebPanelIssueLevel.Warning);
            }
        }

        if (profile?.ExposedToInternet == true)
        {
            var hostname = profile.PublicHostname?.Trim();
            if (string.IsNullOrEmpty(hostname))
                Add("noPublicHostname", WebPanelIssueLevel.Warning);

            if (details != null)
            {
                // cert is non-null here because details was read from it.
                if (details.SelfSigned || cert!.Source == Models.Enums.CertificateSource.Generated)
                    Add("untrusted", WebPanelIssueLevel.Warning);

                // An empty hostname was already reported above, so only a named host is matched
                // against the certificate.
                if (!string.IsNullOrEmpty(hostname) && !Covers(details, hostname))
                    Add("hostnameMismatch", WebPanelIssueLevel.Warning, hostname: hostname);
            }

            if (!string.IsNullOrEmpty(hostname) && settings != null &&
                !Advertises(settings.WebRtcAdvertisedAddresses, hostname))
            {
                Add("notAdvertised", WebPanelIssueLevel.Notice, hostname: hostname);
            }
        }

        if (status.RestartRequired.Count > 0)
            Add("restartRequired", WebPanelIssueLevel.Notice, detail: string.Join(", ", status.RestartRequired));

        return issues;

        void Add(string code, WebPanelIssueLevel level, int? days = null,
            string? hostname = null, string? detail = null)
        {
            issues.Add(new WebPanelIssueDto
            {
                Code = code,
                Level = level,
                Days = days,
                Hostname = hostname,
                Detail = detail
            });
        }
    }

    /// <summary>Whether a certificate names the hostname a browser would use for it.
    /// Case-insensitive; an IP hostname matches IP SANs, names match DNS SANs.</summary>
    public static bool Covers(CertificateDetailsDto certificate, string hostname)
    {
        if (IPAddress.TryParse(hostname, out var address))
        {
            return certificate.IpAddresses.Any(ip => IPAddress.TryParse(ip, out var a) && a.Equals(address));
        }

        // A trailing dot and letter case are ignored on both sides, so "Example.com." matches
        // "example.com".
        var name = hostname.TrimEnd('.').ToLowerInvariant();
        foreach (var dns in certificate.DnsNames)
        {
            var covered = dns.TrimEnd('.').ToLowerInvariant();
            if (covered == name)
                return true;

            // `*.example.com` covers exactly one label: not the bare domain, not `a.b.example.com`
            if (covered.StartsWith("*.", StringComparison.Ordinal) &&
                name.IndexOf('.') is var dot and > 0 &&
                name[(dot + 1)..] == covered[2..])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The setting is a comma-separated list: blanks are skipped, entries are trimmed, and null
    /// counts as an empty list. The comparison ignores case and trailing dots.
    /// </summary>
    private static bool Advertises(string? advertised, string hostname) =>
        (advertised ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Any(a => string.Equals(a.TrimEnd('.'), hostname.TrimEnd('.'), StringComparison.OrdinalIgnoreCase));

    /// <summary>The most severe level present, for a badge. Null when the list is empty.</summary>
    public static WebPanelIssueLevel? Worst(IEnumerable<WebPanelIssueDto> issues) =>
        issues.Select(i => (WebPanelIssueLevel?)i.Level).OrderBy(l => l).FirstOrDefault();
}
