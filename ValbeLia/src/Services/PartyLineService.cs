/*
 * Wraps the generated party line gRPC client. It adds, updates, removes and reads party lines,
 * joins and leaves them with talk and listen channels, and lists or streams members and
 * transcripts. Unary methods build a request with UserData 0, call the synchronous stub and return
 * the status list or data. An RpcException goes to the base class's HandleRpcException and is then
 * rethrown unchanged. Streaming methods hand the live call back to the caller, who reads and
 * disposes it.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using ValbeLia.Models;
using ValbeLia.Protos;
using Grpc.Net.Client;

namespace ValbeLia.Services
{
    public class PartyLineService : BaseGrpcService
    {
        private readonly Protos.PartyLineService.PartyLineServiceClient _client;

        public PartyLineService(GrpcChannel channel) : base(channel)
        {
            _client = new Protos.PartyLineService.PartyLineServiceClient(_channel);
        }

        /// <summary>
        /// Passes the caller's own request and token straight through, so cancelling the token ends
        /// the stream. No RpcException handling is applied.
        /// </summary>
        public Grpc.Core.AsyncServerStreamingCall<PartyLineTranscriptEvent> StreamPartyLineTranscripts(
            StreamPartyLineTranscriptsRequest request, CancellationToken cancellationToken)
            => _client.StreamPartyLineTranscripts(request, cancellationToken: cancellationToken);

        public async Task<List<AudioActionStatus>> AddPartyLines(List<PartyLine> partyLines)
        {
            foreach (var line in partyLines)
            {
                // Writes one console line per party line before anything is sent, so these lines
                // appear even when the call later fails. string.Join renders two categories as,
                // for example, [a, b].
                Console.WriteLine($"[PartyLineService.AddPartyLines] id={line.PartyLineId} name='{line.PartyLineName}' page='{line.Page}' categories=[{string.Join(", ", line.Categories)}]");
            }
            var request = new AddPartyLinesRequest
            {
                UserData = 0
            };
            // Repeated fields are getter-only, so the lines are appended with AddRange. The
            // generated property is spelled Partylines.
            request.Partylines.AddRange(partyLines);

            try
            {
                var response = await Task.FromResult(_client.AddPartyLines(request));
                return response.Status.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> RemovePartyLines(List<uint> partyLineIds)
        {
            var request = new RemovePartyLinesRequest
            {
                UserData = 0
            };
            // Ids are sent in the given order, duplicates included.
            request.PartyLineId.AddRange(partyLineIds);

            try
            {
                var response = await Task.FromResult(_client.RemovePartyLines(request));
                return response.Status.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> UpdatePartyLines(List<PartyLine> partyLines)
        {
            var request = new UpdatePartyLinesRequest
            {
                UserData = 0
            };
            request.Partylines.AddRange(partyLines);

            try
            {
                var response = await Task.FromResult(_client.UpdatePartyLines(request));
                return response.Status.ToList();
            }
            catch (Grpc.Core.RpcException ex)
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
                var response = await Task.FromResult(_client.GetPartyLine(request));
                // Returns the Partyline field as received, which is null if the server leaves it
                // unset.
                return response.Partyline;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<PartyLine>> GetPartyLines()
        {
            var request = new GetPartyLinesRequest
            {
                UserData = 0
            };

            try
            {
                var response = await Task.FromResult(_client.GetPartyLines(request));
                return response.Partylines.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<AudioActionStatus> JoinPartyLine(uint partyLineId, AudioChannel talkChannel, AudioChannel listenChannel, int listenDbLevel = 0, int coreId = 0)
        {
            // listenDbLevel is checked before the request is built, and the default 0 goes through
            // the same check. coreId is sent unchecked.
            GainLimits.EnsureValid(nameof(listenDbLevel), listenDbLevel);
            var request = new JoinPartyLineRequest
            {
                UserData = 0,
                PartyLineId = partyLineId,
                CoreId = coreId,
                ListenDbLevel = listenDbLevel
            };

            // A null channel simply leaves that field unset, so either side can be left out of the
            // request.
            if (talkChannel != null)
                request.TalkChannel = talkChannel;
            if (listenChannel != null)
                request.ListenChannel = listenChannel;

            try
            {
                var response = await Task.FromResult(_client.JoinPartyLine(request));
                return response.Status;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<AudioActionStatus> LeavePartyLine(uint partyLineId, AudioChannel talkChannel, AudioChannel listenChannel)
        {
            // Unlike the join request, this carries no core id or level, only the party line id
            // and whichever channels are non-null.
            var request = new LeavePartyLineRequest
            {
                UserData = 0,
                PartyLineId = partyLineId
            };

            if (talkChannel != null)
                request.TalkChannel = talkChannel;
            if (listenChannel != null)
                request.ListenChannel = listenChannel;

            try
            {
                var response = await Task.FromResult(_client.LeavePartyLine(request));
                return response.Status;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<(List<AudioChannel> listeners, List<AudioChannel> talkers)> GetPartyLineMembers(uint partyLineId)
        {
            var request = new GetPartyLineMembersRequest
            {
                UserData = 0,
                PartyLineId = partyLineId
            };

            try
            {
                var response = await Task.FromResult(_client.GetPartyLineMembers(request));
                // Both repeated fields are copied into new Lists and returned as a tuple,
                // listeners first.
                return (response.Listeners.ToList(), response.Talkers.ToList());
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        // Streaming methods
        public Grpc.Core.AsyncServerStreamingCall<StreamAllPartyLineMembersResponse> StreamAllPartyLineMembers()
        {
            var request = new StreamAllPartyLineMembersRequest
            {
                UserData = 0
            };

            // The try covers only starting the call. The stream is read after this method returns,
            // so failures while reading reach the caller directly.
            try
            {
                return _client.StreamAllPartyLineMembers(request);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
