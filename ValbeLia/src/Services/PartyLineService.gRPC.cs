/*
 * Wraps the node's party-line gRPC API. Each method builds a request with UserData set to 0, makes
 * one call through the client created in the constructor, and unpacks the reply into lists, a
 * single status or the raw response. Unary failures pass through HandleRpcException and are then
 * rethrown. The two streaming methods only start the call and hand it back, and the caller reads
 * and disposes it.
 */
namespace ValbeLia.Services;

using Grpc.Core;
using Grpc.Net.Client;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using ValbeLia.Models;
using ValbeLia.Protos;
using Google.Protobuf.WellKnownTypes;

public class PartyLineService : BaseGrpcService
{
    /// <summary>
    /// Built once over the base class's channel and shared by every method, so it lives as long as
    /// that channel.
    /// </summary>
    private readonly ValbeLia.Protos.PartyLineService.PartyLineServiceClient _client;

    public PartyLineService(GrpcChannel channel) : base(channel)
    {
        _client = new ValbeLia.Protos.PartyLineService.PartyLineServiceClient(_channel);
    }

    /// <summary>
    /// There is no catch here because the call is returned as soon as it starts. RPC errors reach
    /// the caller while it reads the response stream, and cancelling cancellationToken ends the
    /// stream.
    /// </summary>
    public AsyncServerStreamingCall<PartyLineTranscriptEvent> StreamPartyLineTranscripts(
        StreamPartyLineTranscriptsRequest request,
        CancellationToken cancellationToken) =>
        _client.StreamPartyLineTranscripts(request, cancellationToken: cancellationToken);

    public async Task<List<AudioActionStatus>> AddPartyLines(List<PartyLine> partyLines)
    {
        // Writes one console line per party line before the call; for example, categories 1 and 2
        // print as "categories=[1, 2]". An empty list prints nothing and still sends a request
        // with no lines.
        foreach (var pl in partyLines)
        {
            Console.WriteLine($"[PartyLineService.AddPartyLines] id={pl.PartyLineId} name='{pl.PartyLineName}' page='{pl.Page}' categories=[{string.Join(", ", pl.Categories)}]");
        }

        // The collection initializer adds every item of partyLines to the repeated field in order.
        var request = new AddPartyLinesRequest
        {
            UserData = 0,
            Partylines = { partyLines }
        };

        try
        {
            AddPartyLinesResponse response = await Task.FromResult(_client.AddPartyLines(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            // throw; rethrows the same RpcException with its original stack once
            // HandleRpcException returns, so the caller still sees the gRPC status.
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AudioActionStatus>> RemovePartyLines(List<uint> partyLineIds)
    {
        var request = new RemovePartyLinesRequest
        {
            UserData = 0,
            PartyLineId = { partyLineIds }
        };

        try
        {
            RemovePartyLinesResponse response = await Task.FromResult(_client.RemovePartyLines(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AudioActionStatus>> UpdatePartyLines(List<PartyLine> partyLines)
    {
        var request = new UpdatePartyLinesRequest
        {
            UserData = 0,
            Partylines = { partyLines }
        };

        try
        {
            UpdatePartyLinesResponse response = await Task.FromResult(_client.UpdatePartyLines(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<PartyLine> GetPartyLine(uint partyLineId)
    {
        var request = new GetPartyLineRequest
        {
            UserData = 0,
            PartyLineId = partyLineId
        };

        try
        {
            GetPartyLineResponse response = await Task.FromResult(_client.GetPartyLine(request));
            // This is the message field as received, so a reply with no line set yields null.
            return response.Partyline;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<PartyLine>> GetPartyLines()
    {
        var request = new GetPartyLinesRequest { UserData = 0 };

        try
        {
            GetPartyLinesResponse response = await Task.FromResult(_client.GetPartyLines(request));
            // A reply with no lines gives an empty list, not null.
            return response.Partylines.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Joins the caller to a party line: <paramref name="talkChannel"/> is mixed into the line (Talk),
    /// and <paramref name="listenChannel"/> receives the line mix (Listen). They may be the same
    /// channel (a normal user) or different (a party-line bridge).
    /// </summary>
    public async Task<AudioActionStatus> JoinPartyLine(
        uint partyLineId,
        AudioChannel talkChannel,
        AudioChannel listenChannel,
        int listenDbLevel = 0)
    {
        // 0 dB keeps the voice unchanged.
        Models.GainLimits.EnsureValid(nameof(listenDbLevel), listenDbLevel);

        // Built only after GainLimits.EnsureValid has checked listenDbLevel.
        var request = new JoinPartyLineRequest
        {
            UserData = 0,
            PartyLineId = partyLineId,
            ListenDbLevel = listenDbLevel
        };

        // A null channel leaves that field unset instead of assigning it, so a caller can pass
        // just one side.
        if (talkChannel != null) request.TalkChannel = talkChannel;
        if (listenChannel != null) request.ListenChannel = listenChannel;

        try
        {
            JoinPartyLineResponse response = await Task.FromResult(_client.JoinPartyLine(request));
            return response.Status;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<AudioActionStatus> LeavePartyLine(
        uint partyLineId,
        AudioChannel talkChannel,
        AudioChannel listenChannel)
    {
        var request = new LeavePartyLineRequest
        {
            UserData = 0,
            PartyLineId = partyLineId
        };

        // Same null handling as JoinPartyLine; no listen level is sent when leaving.
        if (talkChannel != null) request.TalkChannel = talkChannel;
        if (listenChannel != null) request.ListenChannel = listenChannel;

        try
        {
            LeavePartyLineResponse response = await Task.FromResult(_client.LeavePartyLine(request));
            return response.Status;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<(List<AudioChannel> listeners, List<AudioChannel> talkers)>
        GetPartyLineMembers(uint partyLineId)
    {
        var request = new GetPartyLineMembersRequest
        {
            UserData = 0,
            PartyLineId = partyLineId
        };

        try
        {
            GetPartyLineMembersResponse response = await Task.FromResult(_client.GetPartyLineMembers(request));
            // The tuple holds listeners first, then talkers, which is the reverse of
            // JoinPartyLine's talk-then-listen parameter order. Each list is a new copy of its
            // repeated field.
            return (response.Listeners.ToList(), response.Talkers.ToList());
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Unlike GetPartyLineMembers, this awaits the generated async call so cancellationToken can
    /// end it. It returns the whole response rather than splitting it into two lists.
    /// </summary>
    public async Task<GetPartyLineMembersResponse> GetPartyLineMembersWithMesh(
        uint partyLineId,
        bool includeMesh,
        CancellationToken cancellationToken = default
    )
    {
        var request = new GetPartyLineMembersRequest
        {
            UserData = 0,
            PartyLineId = partyLineId,
            IncludeMesh = includeMesh
        };

        try
        {
            var response = await _client.GetPartyLineMembersAsync(request, cancellationToken: cancellationToken);
            return response;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public AsyncServerStreamingCall<StreamAllPartyLineMembersResponse> StreamAllPartyLineMembers()
    {
        var request = new StreamAllPartyLineMembersRequest { UserData = 0 };

        // Starting a server-streaming call returns at once, so errors from the node arrive as the
        // caller reads ResponseStream, outside this catch. No token is passed here, so the caller
        // ends the stream by disposing the returned call.
        try
        {
            return _client.StreamAllPartyLineMembers(request);
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }
}
