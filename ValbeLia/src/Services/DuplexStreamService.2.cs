/*
 * Fetches the server's duplex stream list with an empty-request gRPC call, using a client built on
 * the base class's channel.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValbeLia.Services
{
    public class DuplexStreamService : BaseGrpcService
    {
        private readonly Protos.DuplexStreamService.DuplexStreamServiceClient _client;

        public DuplexStreamService(GrpcChannel channel) : base(channel)
        {
            _client = new Protos.DuplexStreamService.DuplexStreamServiceClient(_channel);
        }

        public async Task<List<DuplexStream>> GetDuplexStreams()
        {
            try
            {
                var response = await _client.GetDuplexStreamsAsync(new Empty());
                // ToList copies the repeated field into a new List.
                return response.Streams.ToList();
            }
            catch (RpcException ex) when (ex.StatusCode != StatusCode.Unimplemented)
            {
                // Unimplemented errors skip this handler and propagate unchanged; every other
                // RpcException passes through HandleRpcException first.
                HandleRpcException(ex);
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
