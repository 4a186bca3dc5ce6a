/*
 * Reads and writes audio channel labels through the channel gRPC client. It uses the client's
 * blocking calls and wraps each result in a completed Task, so both methods keep an async
 * signature.
 */
namespace ValbeLia.Services;

using ValbeLia.Protos;
using Grpc.Core;
using Grpc.Net.Client;
using System;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;

public class ChannelService : BaseGrpcService
{
    private readonly ValbeLia.Protos.ChannelService.ChannelServiceClient _client;

    public ChannelService(GrpcChannel channel) : base(channel)
    {
        _client = new ValbeLia.Protos.ChannelService.ChannelServiceClient(_channel);
    }

    public async Task<List<ChannelActionStatus>> SetChannelLabels(List<LabeledAudioChannel> channels)
    {
        var request = new SetChannelLabelsRequest
        {
            UserData = 0,
            Channels = { channels }
        };

        try
        {
            // The blocking SetChannelLabels call finishes on the calling thread before
            // Task.FromResult wraps it, so the await never yields. The per-channel statuses are
            // returned as a List.
            var response = await Task.FromResult(_client.SetChannelLabels(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<LabeledAudioChannel>> GetChannelLabels()
    {
        var request = new GetChannelLabelsRequest
        {
            UserData = 0
        };

        try
        {
            var response = await Task.FromResult(_client.GetChannelLabels(request));
            return response.Channels.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }
}
