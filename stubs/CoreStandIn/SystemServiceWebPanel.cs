// CoreStandIn: the web panel calls of the stand-in core's SystemService - its settings, whether it
// runs, and the certificate it would serve (generated here, installed by the server or none),
// kept in memory. No panel is served and no port is opened. See Program.cs.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class SystemServiceImpl
{
    public override Task<GetWebPanelSettingsResponse> GetWebPanelSettings(GetWebPanelSettingsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetWebPanelSettingsResponse { UserData = request.UserData, Settings = state.WebPanel.Clone() });
    }

    /// <summary>Only the fields the request sets change.</summary>
    public override Task<WebPanelActionResponse> SetWebPanelSettings(SetWebPanelSettingsRequest request, ServerCallContext context)
    {
        lock (state.Gate) state.WebPanel.MergeFrom(request.Settings);
        return Task.FromResult(WebPanelDone(request.UserData));
    }

    public override Task<WebPanelActionResponse> SetWebPanelEnabled(SetWebPanelEnabledRequest request, ServerCallContext context)
    {
        lock (state.Gate) state.WebPanel.Enabled = request.Enabled;
        return Task.FromResult(WebPanelDone(request.UserData));
    }

    public override Task<WebPanelStatus> GetWebPanelStatus(GetWebPanelStatusRequest request, ServerCallContext context) =>
        Task.FromResult(WebPanelStatusNow(request.UserData));

    /// <summary>Takes a chain and its key when they go together.</summary>
    public override Task<WebPanelActionResponse> InstallWebPanelCertificates(InstallCertificatesRequest request, ServerCallContext context)
    {
        try
        {
            using var pair = X509Certificate2.CreateFromPem(request.CertificateChainPem, request.PrivateKeyPem);
        }
        catch (Exception e) when (e is CryptographicException or ArgumentException)
        {
            return Task.FromResult(new WebPanelActionResponse { UserData = request.UserData, Status = SystemActionStatus.Invalid, Error = e.Message });
        }
        lock (state.Gate)
        {
            state.WebPanelCertificatePem = request.CertificateChainPem;
            state.WebPanelCertificateSource = CertificateSource.Uploaded;
        }
        return Task.FromResult(WebPanelDone(request.UserData));
    }

    /// <summary>A self-signed certificate for the names asked for.</summary>
    public override Task<WebPanelActionResponse> GenerateWebPanelCertificates(GenerateCertificatesRequest request, ServerCallContext context)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var commonName = request.CommonName is { Length: > 0 } name ? name : "localhost";
        var certificateRequest = new CertificateRequest($"CN={commonName}", key, HashAlgorithmName.SHA256);
        var names = new SubjectAlternativeNameBuilder();
        foreach (var dns in request.DnsNames) names.AddDnsName(dns);
        foreach (var ip in request.IpAddresses)
            if (System.Net.IPAddress.TryParse(ip, out var address)) names.AddIpAddress(address);
        certificateRequest.CertificateExtensions.Add(names.Build());
        var days = request.ValidityDays > 0 ? (int)request.ValidityDays : 365;
        using var certificate = certificateRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(days));
        lock (state.Gate)
        {
            state.WebPanelCertificatePem = certificate.ExportCertificatePem();
            state.WebPanelCertificateSource = CertificateSource.Generated;
        }
        return Task.FromResult(WebPanelDone(request.UserData));
    }

    /// <summary>Drops the panel's own certificate.</summary>
    public override Task<WebPanelActionResponse> ClearWebPanelCertificates(ClearWebPanelCertificatesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            state.WebPanelCertificatePem = null;
            state.WebPanelCertificateSource = CertificateSource.None;
        }
        return Task.FromResult(WebPanelDone(request.UserData));
    }

    private WebPanelActionResponse WebPanelDone(int userData) =>
        new() { UserData = userData, Status = SystemActionStatus.Success, WebPanelStatus = WebPanelStatusNow(userData) };

    /// <summary>Running with TLS when it is on and has a certificate; without one it has no TLS.</summary>
    private WebPanelStatus WebPanelStatusNow(int userData)
    {
        lock (state.Gate)
        {
            var enabled = state.WebPanel.Enabled;
            var status = new WebPanelStatus
            {
                UserData = userData, Enabled = enabled, Tls = enabled && state.WebPanelCertificatePem != null,
                State = !enabled ? WebPanelState.Disabled : state.WebPanelCertificatePem != null ? WebPanelState.Running : WebPanelState.NoTls,
                BindAddress = state.WebPanel.BindAddress, WebPort = state.WebPanel.WebPort, WebrtcUdpPort = state.WebPanel.WebrtcUdpPort,
                HttpRedirectPort = state.WebPanel.HttpRedirectPort
            };
            if (state.WebPanelCertificatePem != null)
            {
                using var certificate = X509Certificate2.CreateFromPem(state.WebPanelCertificatePem);
                status.Certificate = new WebPanelCertificateStatus
                {
                    Origin = WebPanelCertificateOrigin.WebPanel, Source = state.WebPanelCertificateSource, HasOwnCertificate = true,
                    Certificate = new CertificateDetails
                    {
                        Subject = certificate.Subject, Issuer = certificate.Issuer, Serial = certificate.SerialNumber,
                        NotBeforeUnixMs = new DateTimeOffset(certificate.NotBefore.ToUniversalTime()).ToUnixTimeMilliseconds(),
                        NotAfterUnixMs = new DateTimeOffset(certificate.NotAfter.ToUniversalTime()).ToUnixTimeMilliseconds(),
                        Sha256Fingerprint = string.Join(':', Convert.ToHexString(certificate.GetCertHash(HashAlgorithmName.SHA256)).Chunk(2).Select(c => new string(c))),
                        SelfSigned = certificate.Subject == certificate.Issuer
                    }
                };
            }
            return status;
        }
    }
}
