// CoreStandIn: the party line streams of the stand-in core - the members of every party line it
// holds (as joined, the same as GetPartyLineMembers), sent again each time they change, and the
// transcription state of its party lines. It transcribes nothing: a line with transcription on
// reports an error saying so, then the stream ends. See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class PartyLineServiceImpl
{
    private PartyLineMembersEntry Members(uint partyLineId)
    {
        var members = state.PartyLineMembers.Where(m => m.PartyLineId == partyLineId).ToList();
        return new PartyLineMembersEntry
        {
            PartyLineId = partyLineId,
            Listeners = { members.Where(m => m.ListenChannel != null).Select(m => m.ListenChannel.Clone()) },
            Talkers = { members.Where(m => m.TalkChannel != null).Select(m => m.TalkChannel.Clone()) },
        };
    }

    public override Task StreamAllPartyLineMembers(StreamAllPartyLineMembersRequest request, IServerStreamWriter<StreamAllPartyLineMembersResponse> responseStream, ServerCallContext context) =>
        Follow.Snapshots(context, () =>
        {
            lock (state.Gate)
                return new StreamAllPartyLineMembersResponse { UserData = request.UserData, Memberships = { state.Configuration.PartyLines.Select(p => Members(p.PartyLineId)) } };
        }, update => responseStream.WriteAsync(update));

    public override async Task StreamPartyLineTranscripts(StreamPartyLineTranscriptsRequest request, IServerStreamWriter<PartyLineTranscriptEvent> responseStream, ServerCallContext context)
    {
        List<PartyLine> held;
        lock (state.Gate) held = state.Configuration.PartyLines.Where(p => request.PartyLineIds.Count == 0 || request.PartyLineIds.Contains(p.PartyLineId)).ToList();
        foreach (var line in held)
            await responseStream.WriteAsync(new PartyLineTranscriptEvent
            {
                Status = line.Transcription?.Enabled == true
                    ? new PartyLineTranscriptionStatus { PartyLineId = line.PartyLineId, State = PartyLineTranscriptionState.Error, Error = "This core transcribes nothing." }
                    : new PartyLineTranscriptionStatus { PartyLineId = line.PartyLineId, State = PartyLineTranscriptionState.Off },
            });
    }
}
