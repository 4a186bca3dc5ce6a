/*
 * Wraps the generated gRPC recording client, turning lists of recording ids, recordings or channel
 * associations into request messages and reply fields back into new lists. Every method calls the
 * blocking stub and wraps the finished reply in Task.FromResult, so none of them yield or accept a
 * cancellation token. On RpcException, each method passes the error to HandleRpcException from the
 * base class and then rethrows it unchanged. Recording ids are long values, and every request
 * except GetActiveAudioRecordings carries the caller's userData alongside them.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class AudioRecordingService : BaseGrpcService
{
    /// <summary>
    /// Built once from the base class's channel and shared by every method.
    /// </summary>
    private readonly Protos.AudioRecordingService.AudioRecordingServiceClient _client;

    public AudioRecordingService(GrpcChannel channel) : base(channel)
    {
        _client = new Protos.AudioRecordingService.AudioRecordingServiceClient(_channel);
    }
    
    /// <summary>
    /// Recordings are added with AddRange after construction, which has the same effect as the
    /// collection-initializer form used for channel associations further down.
    /// </summary>
    public async Task<List<AudioActionStatus>> AddAudioRecording(List<AudioRecording> recordings, int userData)
    {
        var request = new AddAudioRecordingRequest()
        {
            UserData = userData
        };
        request.Recording.AddRange(recordings);

        try
        {
            // The stub call completes before Task.FromResult wraps it, so the await finishes
            // immediately with the reply already in hand.
            var response = await Task.FromResult(_client.AddAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            // The bare throw rethrows the same exception with its stack trace once
            // HandleRpcException returns.
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Takes long recording ids and copies the reply's Status entries into a new list.
    /// </summary>
    public async Task<List<AudioActionStatus>> RemoveAudioRecording(List<long> recordingIds, int userData)
    {
        var request = new RemoveAudioRecordingRequest()
        {
            UserData = userData,
        };
        request.RecordingId.AddRange(recordingIds);

        try
        {
            var response = await Task.FromResult(_client.RemoveAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Uses the same request shape as RemoveAudioRecording, sent to the start RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> StartAudioRecording(List<long> recordingIds, int userData)
    {
        var request = new StartAudioRecordingRequest()
        {
            UserData = userData,
        };
        request.RecordingId.AddRange(recordingIds);

        try
        {
            var response = await Task.FromResult(_client.StartAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }

    }

    /// <summary>
    /// Uses the same request shape, sent to the stop RPC for only the listed ids.
    /// </summary>
    public async Task<List<AudioActionStatus>> StopAudioRecording(List<long> recordingIds, int userData)
    {
        var request = new StopAudioRecordingRequest()
        {
            UserData = userData,
        };
        request.RecordingId.AddRange(recordingIds);

        try
        {
            var response = await Task.FromResult(_client.StopAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Uses the same request shape, sent to the pause RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> PauseAudioRecording(List<long> recordingIds, int userData)
    {
        var request = new PauseAudioRecordingRequest()
        {
            UserData = userData,
        };
        request.RecordingId.AddRange(recordingIds);

        try
        {
            var response = await Task.FromResult(_client.PauseAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Uses the same request shape, sent to the resume RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> ResumeAudioRecording(List<long> recordingIds, int userData)
    {
        var request = new ResumeAudioRecordingRequest()
        {
            UserData = userData,
        };
        request.RecordingId.AddRange(recordingIds);

        try
        {
            var response =  await Task.FromResult(_client.ResumeAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Targets a single recording. The id is a scalar field, while the channel associations fill a
    /// repeated field from the list.
    /// </summary>
    public async Task<List<AudioActionStatus>> AddInboundChannelsToAudioRecording(long recordingId, List<AudioRecordingChannelAssociation> channelAssociations, int userData)
    {
        var request = new AddInboundChannelsToAudioRecordingRequest()
        {
            UserData = userData,
            RecordingId = recordingId,
            ChannelAssociations = { channelAssociations }
        };
        
        try
        {
            var response = await Task.FromResult(_client.AddInboundChannelsToAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Mirrors AddInboundChannelsToAudioRecording, sending the same request shape to the remove
    /// RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> RemoveInboundChannelsFromAudioRecording(long recordingId, List<AudioRecordingChannelAssociation> channelAssociations, int userData)
    {
        var request = new RemoveInboundChannelsFromAudioRecordingRequest()
        {
            UserData = userData,
            RecordingId = recordingId,
            ChannelAssociations = { channelAssociations }
        };
        
        try
        {
            var response = await Task.FromResult(_client.RemoveInboundChannelsFromAudioRecording(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// This is the only method here without userData. It sends an empty message and returns the
    /// reply's Recordings.
    /// </summary>
    public async Task<List<AudioRecording>> GetActiveAudioRecordings()
    {
        try
        {
            var response = await Task.FromResult(_client.GetActiveAudioRecordings(new Empty()));
            return response.Recordings.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    } 

    /// <summary>
    /// Returns AudioRecordingStatus entries from the RecordingStatus field rather than action
    /// statuses.
    /// </summary>
    public async Task<List<AudioRecordingStatus>> GetAudioRecordingStatus(List<long> recordingIds, int userData)
    {
        var request = new GetAudioRecordingStatusRequest()
        {
            UserData = userData
        };
        request.RecordingId.AddRange(recordingIds);

        try
        {
            var response = await Task.FromResult(_client.GetAudioRecordingStatus(request));
            return response.RecordingStatus.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Sends no recording ids, only userData, unlike StopAudioRecording.
    /// </summary>
    public async Task<List<AudioActionStatus>> StopAllAudioRecordings(int userData)
    {
        var request = new StopAllAudioRecordingsRequest()
        {
            UserData = userData
        };

        try
        {
            var response = await Task.FromResult(_client.StopAllAudioRecordings(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Asks about one recording and returns the reply's channel associations, the same type the add
    /// and remove methods send.
    /// </summary>
    public async Task<List<AudioRecordingChannelAssociation>> GetAudioRecordingChannelAssociations(long recordingId, int userData)
    {
        var request = new GetAudioRecordingChannelAssociationsRequest()
        {
            UserData = userData,
            RecordingId = recordingId
        };
        
        try
        {
            var response = await Task.FromResult(_client.GetAudioRecordingChannelAssociations(request));
            return response.ChannelAssociations.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }
}
