/*
 * Fetches all duplex streams through a generated gRPC client built on the base class's channel.
 * RPC failures other than Unimplemented go to the base handler first; Unimplemented skips it.
 */
using Grpc.Net.Client;
using ValbeLia.Protos;
using Google.Protobuf.WellKnownTypes;

namespace ValbeLia.Services;

public class DuplexStreamService : BaseGrpcService
{
    private readonly ValbeLia.Protos.DuplexStreamService.DuplexStreamServiceClient _client;

    public DuplexStreamService(GrpcChannel channel) : base(channel)
    {
        _client = new ValbeLia.Protos.DuplexStreamService.DuplexStreamServiceClient(_channel);
    }

    public async Task<List<Protos.DuplexStream>> GetDuplexStreams()
    {
        try
        {
            var response = await _client.GetDuplexStreamsAsync(new Empty());
            return response.Streams.ToList();
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode != Grpc.Core.StatusCode.Unimplemented)
        {
            HandleRpcException(ex);
            // Rethrows with the original stack trace after the handler runs.
            throw;
        }
    }
}
