/*
 * Wraps the certificate gRPC client. It reads the certificate status, installs a supplied PEM
 * chain, private key and CA bundle, and asks the server to generate certificates or a signing
 * request. Each call sends UserData 0, forwards the caller's cancellation token and routes
 * RpcExceptions through the base handler, which logs them before they propagate.
 */
namespace ValbeLia.Services;

using ValbeLia.Protos;
using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf.WellKnownTypes;

public class CertificateGrpcService : BaseGrpcService
{
    private readonly ValbeLia.Protos.CertificateService.CertificateServiceClient _client;

    public CertificateGrpcService(GrpcChannel channel) : base(channel)
    {
        _client = new ValbeLia.Protos.CertificateService.CertificateServiceClient(_channel);
    }

    public async Task<CertificateStatus> GetCertificateStatus(CancellationToken cancellationToken = default)
    {
        try
        {
            return await _client.GetCertificateStatusAsync(new Empty(), cancellationToken: cancellationToken);
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// The private key PEM travels in the request body over this channel. restartIfNeeded comes
    /// after the cancellation token, so callers either name it or pass a token first.
    /// </summary>
    public async Task<CertificateActionResponse> InstallCertificates(string certificateChainPem, string privateKeyPem, string caCertificatesPem, CancellationToken cancellationToken = default, bool restartIfNeeded = false)
    {
        var request = new InstallCertificatesRequest
        {
            UserData = 0,
            CertificateChainPem = certificateChainPem,
            PrivateKeyPem = privateKeyPem,
            CaCertificatesPem = caCertificatesPem,
            RestartIfNeeded = restartIfNeeded
        };

        try
        {
            return await _client.InstallCertificatesAsync(request, cancellationToken: cancellationToken);
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<CertificateActionResponse> GenerateCertificates(
        string commonName,
        IEnumerable<string> dnsNames,
        IEnumerable<string> ipAddresses,
        uint validityDays,
        bool newCa,
        CancellationToken cancellationToken = default,
        bool restartIfNeeded = false)
    {
        // The collection initializers append every DNS name and IP address to the repeated fields,
        // and empty sequences send none. validityDays and newCa pass through unchecked.
        var request = new GenerateCertificatesRequest
        {
            UserData = 0,
            CommonName = commonName,
            DnsNames = { dnsNames },
            IpAddresses = { ipAddresses },
            ValidityDays = validityDays,
            NewCa = newCa,
            RestartIfNeeded = restartIfNeeded
        };

        try
        {
            return await _client.GenerateCertificatesAsync(request, cancellationToken: cancellationToken);
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<CreateSigningRequestResponse> CreateSigningRequest(string commonName, IEnumerable<string> dnsNames, IEnumerable<string> ipAddresses, CancellationToken cancellationToken = default)
    {
        // Unlike generation, this request carries no validity period, CA choice or restart flag.
        var request = new CreateSigningRequestRequest
        {
            UserData = 0,
            CommonName = commonName,
            DnsNames = { dnsNames },
            IpAddresses = { ipAddresses }
        };

        try
        {
            return await _client.CreateSigningRequestAsync(request, cancellationToken: cancellationToken);
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }
}
