/*
 * Fetches one license's details from the core over the given channel, sending the id in a
 * GetLicenseByIdRequest and returning the reply as it arrives.
 */
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Wraps the generated LicenseService client, with a five-second deadline per call.
/// </summary>
public class CoreLicenseService : BaseGrpcService
{
    private readonly LicenseService.LicenseServiceClient _client;

    public CoreLicenseService(GrpcChannel channel) : base(channel)
    {
        _client = new LicenseService.LicenseServiceClient(_channel);
    }

    public async Task<LicenseInfo> GetLicenseInfo(string licenseId, CancellationToken cancellationToken)
    {
        // A null licenseId is sent as an empty string instead of being left unset.
        GetLicenseByIdRequest request = new()
        {
            LICENSEID = licenseId ?? string.Empty
        };

        // The deadline is five seconds from this call; a deadline or cancellation error from the
        // generated client is not caught here.
        LicenseInfo response = await _client.GetLicenseByIdAsync(
            request,
            deadline: DateTime.UtcNow.AddSeconds(5),
            cancellationToken: cancellationToken);

        return response;
    }
}
