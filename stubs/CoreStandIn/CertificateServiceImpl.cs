// CoreStandIn: the stand-in core's CertificateService and its TLS. It keeps the certificate,
// key and CA certificates it is sent (or makes itself: a signing request's key, or a CA of its
// own and a certificate from it), reports them as they read, and from then on also answers gRPC
// over TLS with that certificate on its port (plain HTTP/2 connections still work). See Program.cs.
using System.IO.Pipelines;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>The certificates the stand-in holds.</summary>
public sealed class CoreCertificates
{
    public object Gate { get; } = new();
    public CertificateSource Source { get; set; }
    public string CertificateChainPem { get; set; } = "";
    public string PrivateKeyPem { get; set; } = "";
    public string CaCertificatesPem { get; set; } = "";

    /// <summary>The key of the last signing request, used when a certificate comes without one.</summary>
    public string PendingKeyPem { get; set; } = "";

    /// <summary>The CA the stand-in made itself for GenerateCertificates, and its key.</summary>
    public string OwnCaPem { get; set; } = "";
    public string OwnCaKeyPem { get; set; } = "";

    /// <summary>The certificate TLS connections are answered with, or null before one is installed.</summary>
    public X509Certificate2? Server { get; set; }

    /// <summary>Answers a connection whose first byte opens a TLS handshake with TLS, the others as they come.</summary>
    public static Func<ConnectionDelegate, ConnectionDelegate> Tls(KestrelServerOptions kestrel) => next => async connection =>
    {
        var read = await connection.Transport.Input.ReadAsync();
        var isTls = !read.Buffer.IsEmpty && read.Buffer.FirstSpan[0] == 0x16;
        connection.Transport.Input.AdvanceTo(read.Buffer.Start);
        var certificate = kestrel.ApplicationServices.GetRequiredService<CoreCertificates>().Server;
        if (!isTls || certificate is null)
        {
            await next(connection);
            return;
        }

        var plain = connection.Transport;
        await using var ssl = new SslStream(new PipeStream(plain));
        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
        {
            ServerCertificate = certificate,
            ApplicationProtocols = [SslApplicationProtocol.Http2],
        });
        connection.Transport = new DuplexPipe(PipeReader.Create(ssl), PipeWriter.Create(ssl));
        try
        {
            await next(connection);
        }
        finally
        {
            connection.Transport = plain;
        }
    };

    private sealed record DuplexPipe(PipeReader Input, PipeWriter Output) : IDuplexPipe;

    /// <summary>A connection's pipes as one stream, for SslStream to read and write.</summary>
    private sealed class PipeStream(IDuplexPipe pipe) : Stream
    {
        private readonly Stream _input = pipe.Input.AsStream();
        private readonly Stream _output = pipe.Output.AsStream();
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => _input.Read(buffer, offset, count);
        public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default) => _input.ReadAsync(buffer, cancellationToken);
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _input.ReadAsync(buffer, offset, count, cancellationToken);
        public override void Write(byte[] buffer, int offset, int count) => _output.Write(buffer, offset, count);
        public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default) => _output.WriteAsync(buffer, cancellationToken);
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _output.WriteAsync(buffer, offset, count, cancellationToken);
        public override void Flush() => _output.Flush();
        public override Task FlushAsync(CancellationToken cancellationToken) => _output.FlushAsync(cancellationToken);
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}

public sealed class CertificateServiceImpl(CoreState state, CoreCertificates certificates) : CertificateService.CertificateServiceBase
{
    public override Task<CertificateStatus> GetCertificateStatus(Empty request, ServerCallContext context)
    {
        lock (certificates.Gate) return Task.FromResult(Status());
    }

    /// <summary>Takes the certificate, its key (or the last signing request's) and the CA certificates, and answers TLS with them at once.</summary>
    public override Task<CertificateActionResponse> InstallCertificates(InstallCertificatesRequest request, ServerCallContext context)
    {
        lock (certificates.Gate)
        {
            var key = string.IsNullOrWhiteSpace(request.PrivateKeyPem) ? certificates.PendingKeyPem : request.PrivateKeyPem;
            try
            {
                Install(CertificateSource.Uploaded, request.CertificateChainPem, key, request.CaCertificatesPem);
            }
            catch (Exception ex) when (ex is CryptographicException or ArgumentException)
            {
                return Task.FromResult(new CertificateActionResponse { UserData = request.UserData, Status = AudioActionStatus.Fail, Error = ex.Message });
            }
            certificates.PendingKeyPem = "";
            return Task.FromResult(new CertificateActionResponse { UserData = request.UserData, Status = AudioActionStatus.Success, CertificateStatus = Status() });
        }
    }

    /// <summary>Makes a CA of its own (or keeps the one it made) and a certificate from it for the names asked.</summary>
    public override Task<CertificateActionResponse> GenerateCertificates(GenerateCertificatesRequest request, ServerCallContext context)
    {
        var days = request.ValidityDays == 0 ? 365 : (int)request.ValidityDays;
        lock (certificates.Gate)
        {
            if (request.NewCa || certificates.OwnCaPem.Length == 0)
            {
                using var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                var caRequest = new CertificateRequest($"CN=CoreStandIn CA {state.CoreId}", caKey, HashAlgorithmName.SHA256);
                caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
                using var made = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddYears(10));
                (certificates.OwnCaPem, certificates.OwnCaKeyPem) = (made.ExportCertificatePem(), caKey.ExportPkcs8PrivateKeyPem());
            }
            using var ca = X509Certificate2.CreateFromPem(certificates.OwnCaPem, certificates.OwnCaKeyPem);
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var serverRequest = Request(string.IsNullOrEmpty(request.CommonName) ? "localhost" : request.CommonName, request.DnsNames, request.IpAddresses, key);
            using var issued = serverRequest.Create(ca, DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(days), RandomNumberGenerator.GetBytes(16));
            Install(CertificateSource.Generated, issued.ExportCertificatePem(), key.ExportPkcs8PrivateKeyPem(), certificates.OwnCaPem);
            return Task.FromResult(new CertificateActionResponse
            {
                UserData = request.UserData, Status = AudioActionStatus.Success, CertificateStatus = Status(), CaCertificatePem = certificates.OwnCaPem,
            });
        }
    }

    /// <summary>Makes a key and a signing request for it, naming this core by its id.</summary>
    public override Task<CreateSigningRequestResponse> CreateSigningRequest(CreateSigningRequestRequest request, ServerCallContext context)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var csr = Request(request.CommonName, request.DnsNames, request.IpAddresses, key).CreateSigningRequestPem();
        lock (certificates.Gate) certificates.PendingKeyPem = key.ExportPkcs8PrivateKeyPem();
        return Task.FromResult(new CreateSigningRequestResponse
        {
            UserData = request.UserData, Status = AudioActionStatus.Success, CsrPem = csr, CoreUri = $"urn:quamenia:core:{state.CoreId}",
        });
    }

    private static CertificateRequest Request(string commonName, IEnumerable<string> dnsNames, IEnumerable<string> ipAddresses, ECDsa key)
    {
        var request = new CertificateRequest($"CN={commonName}", key, HashAlgorithmName.SHA256);
        var names = new SubjectAlternativeNameBuilder();
        foreach (var dns in dnsNames.Where(n => n.Length > 0)) names.AddDnsName(dns);
        foreach (var ip in ipAddresses) if (IPAddress.TryParse(ip, out var address)) names.AddIpAddress(address);
        request.CertificateExtensions.Add(names.Build());
        return request;
    }

    private void Install(CertificateSource source, string chainPem, string keyPem, string caPem)
    {
        var server = X509Certificate2.CreateFromPem(chainPem, keyPem);
        certificates.Server?.Dispose();
        certificates.Server = server;
        (certificates.Source, certificates.CertificateChainPem, certificates.PrivateKeyPem, certificates.CaCertificatesPem) = (source, chainPem, keyPem, caPem);
    }

    private CertificateStatus Status()
    {
        var status = new CertificateStatus { Source = certificates.Source, GrpcTls = certificates.Server != null, GrpcHotReload = true };
        if (certificates.Server != null) status.Certificate = Details(certificates.Server);
        if (certificates.CaCertificatesPem.Length > 0)
        {
            var cas = new X509Certificate2Collection();
            cas.ImportFromPem(certificates.CaCertificatesPem);
            status.CaCertificates.Add(cas.Select(Details));
        }
        return status;
    }

    private static CertificateDetails Details(X509Certificate2 certificate)
    {
        var details = new CertificateDetails
        {
            Subject = certificate.Subject, Issuer = certificate.Issuer, Serial = certificate.SerialNumber,
            NotBeforeUnixMs = new DateTimeOffset(certificate.NotBefore).ToUnixTimeMilliseconds(),
            NotAfterUnixMs = new DateTimeOffset(certificate.NotAfter).ToUnixTimeMilliseconds(),
            Sha256Fingerprint = certificate.GetCertHashString(HashAlgorithmName.SHA256),
            SelfSigned = certificate.SubjectName.RawData.AsSpan().SequenceEqual(certificate.IssuerName.RawData),
            IsCa = certificate.Extensions.OfType<X509BasicConstraintsExtension>().Any(b => b.CertificateAuthority),
        };
        if (certificate.Extensions.OfType<X509SubjectAlternativeNameExtension>().FirstOrDefault() is { } names)
        {
            details.DnsNames.Add(names.EnumerateDnsNames());
            details.IpAddresses.Add(names.EnumerateIPAddresses().Select(a => a.ToString()));
        }
        return details;
    }
}
