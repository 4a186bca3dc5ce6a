using Grpc.Net.Client;
using ValbeLia.Protos;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services
{
    /// <summary>
    /// Client for the licence gRPC service; one channel is opened per instance and kept for its
    /// lifetime.
    /// </summary>
    public class LicenseGrpcService
    {
        private readonly ILogger<LicenseGrpcService> _logger;
        private readonly GrpcChannel _channel;
        private readonly LicenseService.LicenseServiceClient _client;

        public LicenseGrpcService(ILogger<LicenseGrpcService> logger)
        {
            _logger = logger;
            // The address comes from LICENSE_GRPC_ADDRESS when set, otherwise a plain-text local
            // endpoint on port 50051 is used.
            var address = Environment.GetEnvironmentVariable("LICENSE_GRPC_ADDRESS") ?? "http://localhost:50051";
            _channel = GrpcChannel.ForAddress(address);
            _client = new LicenseService.LicenseServiceClient(_channel);
        }

        /// <summary>
        /// Gets a license by ID from the gRPC service.
        /// </summary>
        /// <param name="request">The request containing the license ID.</param>
        /// <returns>The license information.</returns>
        public Task<LicenseInfo> GetLicenseByIdAsync(GetLicenseByIdRequest request)
        {
            // No deadline is set here, so this call waits until the server answers or the
            // connection fails.
            return _client.GetLicenseByIdAsync(request).ResponseAsync;
        }

        /// <summary>
        /// Pushes license data to the gRPC service.
        /// </summary>
        /// <param name="request">The request containing license data and timestamp.</param>
        /// <returns>Empty response on success.</returns>
        public Task<Google.Protobuf.WellKnownTypes.Empty> PushLicenseAsync(PushLicenseRequest request)
        {
            // The deadline is fixed at 30 seconds from the call; a slower push fails with
            // DeadlineExceeded instead of hanging.
            return _client.PushLicenseAsync(request, deadline: DateTime.UtcNow.AddSeconds(30)).ResponseAsync;
        }

    }
}
