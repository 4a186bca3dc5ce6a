/*
 * Looks up one license's details on the core over gRPC, through a client built in the constructor
 * on the channel the base class holds.
 */
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class CoreLicenseService : BaseGrpcService
{
    private readonly LicenseService.LicenseServiceClient _client;

    public CoreLicenseService(GrpcChannel? channel) : base(channel)
    {
        _client = new LicenseService.LicenseServiceClient(_channel);
    }

    public async Task<LicenseInfo?> GetLicenseInfo(string? licenseId, CancellationToken cancellationToken)
    {
        // A null license ID is sent as an empty string.
        var req = new GetLicenseByIdRequest { LICENSEID = licenseId ?? string.Empty };
        // The call must finish within five seconds of now (UTC), or gRPC ends it with
        // DeadlineExceeded.
        var response = await _client.GetLicenseByIdAsync(req, null, DateTime.UtcNow.AddSeconds(5), cancellationToken);
        return response;
    }
}
