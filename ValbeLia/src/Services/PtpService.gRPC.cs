namespace ValbeLia.Services;

using Grpc.Core;
using Grpc.Net.Client;
using System.Threading.Tasks;
using ValbeLia.Protos;
using Ptp = ValbeLia.Protos.PtpService;
using Google.Protobuf.WellKnownTypes;

/// <summary>
/// gRPC client for the per-node PtpService (GetPtpStatus). Works like HealthCheckService:
/// no request identity, bound to the node's GrpcChannel and called through the per-request node client.
/// </summary>
public class PtpService : BaseGrpcService
{
    private readonly Ptp.PtpServiceClient _client;

    public PtpService(GrpcChannel channel) : base(channel)
    {
        _client = new Ptp.PtpServiceClient(_channel);
    }

    /// <summary>
    /// Blocking unary call. The overload taking a token uses the async stub and can be cancelled.
    /// </summary>
    public async Task<PtpStatusResponse> GetPtpStatus()
    {
        Empty request = new Empty();

        try
        {
            PtpStatusResponse response = await Task.FromResult(_client.GetPtpStatus(request));
            return response;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// A cancelled token surfaces as an RpcException, which goes through HandleRpcException too.
    /// </summary>
    public async Task<PtpStatusResponse> GetPtpStatus(CancellationToken cancellationToken)
    {
        Empty request = new Empty();

        try
        {
            PtpStatusResponse response = await _client.GetPtpStatusAsync(request, cancellationToken: cancellationToken);
            return response;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Streams PTP status updates from the node. The caller reads
    /// ResponseHeadersAsync/ResponseStream and owns the call — same pattern as
    /// StreamHealth. Cancel the CancellationToken to end it.
    /// </summary>
    public AsyncServerStreamingCall<PtpStatusResponse> GetPtpStatusStream()
    {
        Empty request = new Empty();

        // No try here: errors arrive while the caller reads ResponseStream. The caller must
        // dispose the call.
        return _client.StreamPtpStatus(request);
    }

    public AsyncServerStreamingCall<PtpStatusResponse> GetPtpStatusStream(CancellationToken cancellationToken)
    {
        Empty request = new Empty();

        // Cancelling the token ends the stream at the node and at the reader.
        return _client.StreamPtpStatus(request, cancellationToken: cancellationToken);
    }
}
