using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    /// <summary>
    /// Service class for managing SDP scan operations via gRPC.
    /// </summary>
    public class SdpGrpcService : BaseGrpcService
    {
        private readonly SdpService.SdpServiceClient _client; // gRPC client for SDP service.

        /// <summary>
        /// Service class for managing SDP scan operations via gRPC.
        /// </summary>
        /// <param name="channel">The gRPC channel for the service.</param>
        public SdpGrpcService(GrpcChannel channel) : base(channel)
        {
            // The client is built on the channel kept by the base class, so every call here shares
            // that one connection.
            _client = new SdpService.SdpServiceClient(_channel);
        }

        /// <summary>
        /// Starts the SDP scan operation.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task StartSdpScan()
        {
            try
            {
                await _client.StartSdpScanAsync(new Empty());
            }
            catch (RpcException ex)
            {
                // The base handler runs first, and then the same exception is rethrown so the
                // caller still sees the failure.
                HandleRpcException(ex); // handling RPC exceptions.
                throw;
            }
        }

        /// <summary>
        /// Stops the SDP scan operation.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task StopSdpScan()
        {
            try
            {
                await _client.StopSdpScanAsync(new Empty());
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Retrieves a list of SDP records.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. It returns a list of SDP records.</returns>
        public async Task<List<ByteString>> GetSdpRecords()
        {
            try
            {
                var response = await _client.GetSdpRecordsAsync(new Empty());
                // The repeated field is copied into a new list, so callers get a list of their own
                // instead of the response's field.
                return response.SdpRecords.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Retrieves a list of user SDP records.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. It returns a list of user SDP records.</returns>
        public async Task<List<ByteString>> GetMySdpRecords()
        {
            try
            {
                var response = await _client.GetMySdpRecordsAsync(new Empty());
                // This works like GetSdpRecords but calls the separate GetMySdpRecords method, and
                // the result is copied into a new list the same way.
                return response.SdpRecords.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Streams SDP records.
        /// </summary>
        /// <returns>An AsyncServerStreamingCall for streaming SDP records.</returns>
        public AsyncServerStreamingCall<SdpRecordMessage> StreamSdpRecords()
        {
            try
            {
                // This returns the open call to the caller, who then owns it and must dispose it
                // to end the stream. Errors while reading the stream come up later, from
                // ResponseStream, and not through this catch.
                return _client.StreamSdpRecords(new Empty());
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
