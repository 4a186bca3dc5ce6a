/*
 * Wraps the core's certificate gRPC service: reading certificate status, installing PEM material,
 * generating certificates (optionally under a new CA) and creating a signing request. Each method
 * builds a request with UserData set to zero, awaits the unary call with the caller's cancellation
 * token, and returns the whole response message. An RpcException is logged and rethrown through
 * the base class.
 */
using ValbeLia.Protos;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Services
{
    public class CertificateGrpcService : BaseGrpcService
    {
        private readonly CertificateService.CertificateServiceClient _client;
        public CertificateGrpcService(Grpc.Net.Client.GrpcChannel channel) : base(channel)
        {
            _client = new CertificateService.CertificateServiceClient(_channel);
        }

        public async Task<CertificateStatus> GetCertificateStatus(CancellationToken cancellationToken = default)
        {
            try
            {
                return await _client.GetCertificateStatusAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Installs the given PEM material. The chain and key may be null and are then sent as
        /// empty; restartIfNeeded lets the service restart itself to put the certificates into use.
        /// </summary>
        public async Task<CertificateActionResponse> InstallCertificates(
            string? certificateChainPem,
            string? privateKeyPem,
            string caCertificatesPem,
            CancellationToken cancellationToken = default,
            bool              restartIfNeeded   = false)
        {
            // The chain and key fall back to empty strings, and the CA bundle is copied as given.
            // restartIfNeeded comes after the cancellation token, so a caller that sets it must
            // also fill the token position or name the argument.
            var request = new InstallCertificatesRequest
            {
                UserData = 0,
                CertificateChainPem = certificateChainPem ?? string.Empty,
                PrivateKeyPem = privateKeyPem ?? string.Empty,
                CaCertificatesPem = caCertificatesPem,
                RestartIfNeeded   = restartIfNeeded
            };
            try
            {
                return await _client.InstallCertificatesAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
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
            // DnsNames and IpAddresses are filled by collection initializers that add each entry
            // of the sequences, and the IP strings are not parsed here. validityDays is unsigned,
            // so it cannot be negative, and zero is sent unchanged.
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
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<CreateSigningRequestResponse> CreateSigningRequest(
            string commonName,
            IEnumerable<string> dnsNames,
            IEnumerable<string> ipAddresses,
            CancellationToken cancellationToken = default)
        {
            // Uses the same subject fields as GenerateCertificates but has no validity, CA or
            // restart options.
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
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
