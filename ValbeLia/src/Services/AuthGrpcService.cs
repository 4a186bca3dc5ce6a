/*
 * Wraps the core's authentication gRPC service for the rest of the program. Each public method
 * builds a request, awaits the matching unary call on one client built from the shared channel,
 * and returns either the response or a list copied out of it. Requests that carry a UserData field
 * always send zero. Every call routes RpcException through the base class's HandleRpcException,
 * which prints the status code and detail to the console and rethrows, so callers still receive
 * the gRPC failure. Each method takes an optional cancellation token and forwards it to the call.
 */
using ValbeLia.Protos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Services
{
    public class AuthGrpcService : BaseGrpcService
    {
        private readonly AuthService.AuthServiceClient _client;
        public AuthGrpcService(Grpc.Net.Client.GrpcChannel channel) : base(channel)
        {
            // The client is built once from the channel held by the base class, so every call in
            // this class goes over the same channel.
            _client = new AuthService.AuthServiceClient(_channel);
        }

        /// <summary>
        /// Sends the protobuf Empty message because the call takes no arguments, and returns the
        /// server's AuthStatus message unchanged.
        /// </summary>
        public async Task<AuthStatus> GetAuthStatus(CancellationToken cancellationToken = default)
        {
            try
            {
                return await _client.GetAuthStatusAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                // HandleRpcException writes the status code and detail to the console and then
                // throws the exception itself, so the failure leaves this method as the same
                // RpcException.
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<SetControllerResponse> SetController(ValbeLia.Protos.ControllerInfo controller, CancellationToken cancellationToken = default)
        {
            // UserData is fixed at zero here and in the other requests below, and the controller
            // message is passed through unchanged.
            var request = new SetControllerRequest { UserData = 0, Controller = controller };
            try
            {
                return await _client.SetControllerAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<ClearControllerResponse> ClearController(CancellationToken cancellationToken = default)
        {
            try
            {
                // The request names no controller; UserData is its only field set.
                return await _client.ClearControllerAsync(new ClearControllerRequest { UserData = 0 }, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<SetAuthModeResponse> SetAuthMode(GrpcAuthMode mode, CancellationToken cancellationToken = default)
        {
            // The mode is the generated GrpcAuthMode enum and is sent as given, because no local
            // check limits which values may go out.
            var request = new SetAuthModeRequest { UserData = 0, Mode = mode };
            try
            {
                return await _client.SetAuthModeAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<CreateApiKeyResponse> CreateApiKey(string name, AuthRole role, long lifetimeSeconds, CancellationToken cancellationToken = default)
        {
            // The lifetime is a count of seconds sent as a 64-bit value, and this wrapper checks
            // neither it nor the name or role, so zero or negative values reach the server as
            // given.
            var request = new CreateApiKeyRequest { UserData = 0, Name = name, Role = role, LifetimeSeconds = lifetimeSeconds };
            try
            {
                return await _client.CreateApiKeyAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<ApiKeyInfo>> ListApiKeys(CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _client.ListApiKeysAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
                // ToList copies the repeated field into a new List, so callers can change the
                // result without touching the response message. An empty key set gives an empty
                // list rather than null.
                return response.Keys.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<RevokeApiKeyResponse> RevokeApiKey(string id, CancellationToken cancellationToken = default)
        {
            // The key is identified by its id string, not by the name given to CreateApiKey.
            var request = new RevokeApiKeyRequest { UserData = 0, Id = id };
            try
            {
                return await _client.RevokeApiKeyAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<RevokeCertificateResponse> RevokeCertificate(string serial, string note, CancellationToken cancellationToken = default)
        {
            // Identifies the certificate by its serial and attaches a free-text note, with both
            // strings sent as given.
            var request = new RevokeCertificateRequest { UserData = 0, Serial = serial, Note = note };
            try
            {
                return await _client.RevokeCertificateAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<RevokedCertificate>> ListRevokedCertificates(CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _client.ListRevokedCertificatesAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
                // Copies the revoked entries into a new list, which is empty when the server
                // reports none.
                return response.Certificates.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Replaces the stream partner certificates the core holds with the given PEM chains.
        /// </summary>
        public async Task<SetStreamPartnersResponse> SetStreamPartners(IEnumerable<string> certificatePems, CancellationToken cancellationToken = default)
        {
            try
            {
                // The collection initializer adds every PEM in the sequence to the repeated field.
                // An empty sequence sends an empty list.
                return await _client.SetStreamPartnersAsync(new SetStreamPartnersRequest { CertificatePems = { certificatePems } }, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<StreamPartnerCertificate>> ListStreamPartners(CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _client.ListStreamPartnersAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
                // Uses the same copy-out as ListApiKeys, so the partner entries become a new list.
                return response.Partners.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<ListActiveRpcStreamsResponse> ListActiveRpcStreams(CancellationToken cancellationToken = default)
        {
            try
            {
                // Unlike the other list calls, this returns the whole response message rather than
                // a copied list.
                return await _client.ListActiveRpcStreamsAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<RequestRestartResponse> RequestRestart(string? reason, CancellationToken cancellationToken = default)
        {
            // The request is built outside the try block, here as in the other methods, so
            // HandleRpcException logs only failures of the call itself.
            var request = new RequestRestartRequest { UserData = 0, Reason = reason };
            try
            {
                return await _client.RequestRestartAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<ConfirmRestartResponse> ConfirmRestart(string token, CancellationToken cancellationToken = default)
        {
            // Sends the token string as given; this wrapper neither checks it nor keeps it.
            var request = new ConfirmRestartRequest { UserData = 0, Token = token };
            try
            {
                return await _client.ConfirmRestartAsync(request, cancellationToken: cancellationToken);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
