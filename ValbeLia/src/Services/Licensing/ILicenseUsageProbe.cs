/*
 * Declares a query that fetches the protobuf license usage response for one instance.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

public interface ILicenseUsageProbe
{
    Task<GetLicenseUsageResponse> GetUsageAsync(AtherInstanceModel instance, CancellationToken ct);
}
