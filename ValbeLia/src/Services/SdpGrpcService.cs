/*
 * Wraps the generated SdpService gRPC client to start and stop an SDP scan, fetch SDP records as
 * raw bytes, or stream them. Each call sends an Empty request, passes any RpcException to
 * HandleRpcException, then rethrows it unchanged so callers still see the original error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    public class SdpGrpcService : BaseGrpcService
    {
        private readonly SdpService.SdpServiceClient _client;

        public SdpGrpcService(GrpcChannel channel) : base(channel)
        {
            // Built on the inherited _channel, which the base constructor was given.
            _client = new SdpService.SdpServiceClient(_channel);
        }

        public async Task StartSdpScan()
        {
            try
            {
                await _client.StartSdpScanAsync(new Empty());
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw;
            }
        }

        public async Task StopSdpScan()
        {
            try
            {
                await _client.StopSdpScanAsync(new Empty());
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw;
            }
        }

        public async Task<List<ByteString>> GetSdpRecords()
        {
            try
            {
                var response = await _client.GetSdpRecordsAsync(new Empty());
                var sdpRecords = response.SdpRecords;
                
                // ToList copies the repeated protobuf field into a new ordinary List; an empty
                // response gives an empty list.
                return sdpRecords.ToList();
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw;
            }
        }
        
        public async Task<List<ByteString>> GetMySdpRecords()
        {
            try
            {
                var response = await _client.GetMySdpRecordsAsync(new Empty());
                var sdpRecords = response.SdpRecords;

                return sdpRecords.ToList();
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw;
            }
        }

        public AsyncServerStreamingCall<SdpRecordMessage> StreamSdpRecords()
        {
            try
            {
                // This try covers only starting the call; errors raised while reading the response
                // stream reach whoever iterates it, and that caller owns the returned call and
                // should dispose it.
                return _client.StreamSdpRecords(new Empty());
            }
            catch (RpcException rpcEx)
            {
                HandleRpcException(rpcEx);
                throw;
            }
        }
    }
}
