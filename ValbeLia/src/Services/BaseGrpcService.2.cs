/*
 * Shared base for the gRPC wrappers: it holds the channel and logs failed calls.
 */
using Grpc.Core;
using Grpc.Net.Client;
using System;

namespace ValbeLia.Services
{
    public abstract class BaseGrpcService
    {
        protected readonly GrpcChannel _channel;

        protected BaseGrpcService(GrpcChannel channel)
        {
            _channel = channel;
        }

        /// <summary>
        /// Prints the code and detail to the console, then throws the same exception, so it never
        /// returns normally.
        /// </summary>
        protected void HandleRpcException(RpcException ex)
        {
            Console.WriteLine($"Status code: {ex.Status.StatusCode.ToString()}");
            Console.WriteLine($"Message: {ex.Status.Detail}");
            throw ex;
        }
    }
}
