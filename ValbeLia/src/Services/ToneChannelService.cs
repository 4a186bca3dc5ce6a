/*
 * Wraps the generated tone channel gRPC client. The add, remove and level methods each put the
 * given list and a caller-chosen UserData into one request, make a blocking unary call, and return
 * the per-item status list; GetToneChannels returns the current channels. Every reply is wrapped
 * in Task.FromResult, and any RpcException goes through the inherited HandleRpcException and is
 * rethrown.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class ToneChannelService : BaseGrpcService
{
    private readonly Protos.ToneChannelService.ToneChannelServiceClient _client;

    public ToneChannelService(GrpcChannel channel) : base(channel)
    {
        _client = new(_channel);
    }

    public async Task<List<AudioActionStatus>> AddToneChannels(List<ToneChannel> channels, int userData)
    {
        // The collection initializer adds every element to the repeated field. A null list throws
        // here, before the try block, so it never reaches HandleRpcException.
        var request = new AddToneChannelsRequest
        {
            UserData = userData,
            Channels = { channels }
        };

        try
        {
            // This synchronous call blocks until the reply arrives. Status is then copied into a
            // new List that the caller may change.
            var response = await Task.FromResult(_client.AddToneChannels(request));
            return response.Status.ToList();
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    public async Task<List<AudioActionStatus>> RemoveToneChannels(List<uint> sessionIds, int userData)
    {
        var request = new RemoveToneChannelsRequest
        {
            UserData = userData,
            SessionIds = { sessionIds }
        };

        try
        {
            var response = await Task.FromResult(_client.RemoveToneChannels(request));
            return response.Status.ToList();
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    public async Task<List<AudioActionStatus>> AdjustLevelOfToneChannels(List<AdjustLevelOfToneChannels> levels,
        int userData)
    {
        var request = new AdjustLevelOfToneChannelsRequest
        {
            UserData = userData,
            Levels = { levels }
        };

        try
        {
            var response = await Task.FromResult(_client.AdjustLevelOfToneChannels(request));
            return response.Status.ToList();
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    public async Task<List<ToneChannel>> GetToneChannels()
    {
        try
        {
            var empty = new Empty();
            var response = await Task.FromResult(_client.GetToneChannels(empty));
            return response.Streams.ToList();
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }
}
