/*
 * Holds the gRPC channel that the typed service wrappers share, plus a common handler that prints
 * an RpcException's status code and detail to the console and then throws that same exception.
 */
namespace ValbeLia.Services;

using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using ValbeLia.Protos;
using System;

public abstract class BaseGrpcService
{
    protected readonly GrpcChannel _channel;

    protected BaseGrpcService(GrpcChannel channel)
    {
        _channel = channel;
    }

    /// <summary>The deadline of a plain unary call: 30 seconds from now.</summary>
    protected static DateTime Deadline => DateTime.UtcNow.AddSeconds(30);

    protected void HandleRpcException(Grpc.Core.RpcException ex)
    {
        Console.WriteLine("Status code: " + ex.Status.StatusCode.ToString());
        Console.WriteLine("Message: " + ex.Status.Detail);
        throw ex;
    }
}
