// CoreStandIn: the speech-to-text calls of the stand-in core. It transcribes nothing: the transcript
// stream reports the state of each transcriber the running configuration holds (listening once
// started, else stopped), then ends. Starting, stopping and the speech models are in
// SpeechToTextControl.cs. See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class SpeechToTextServiceImpl(CoreState state, ControlState control) : SpeechToTextService.SpeechToTextServiceBase
{
    public override async Task StreamTranscripts(StreamTranscriptsRequest request, IServerStreamWriter<TranscriptEvent> responseStream, ServerCallContext context)
    {
        List<Transcriber> held;
        lock (state.Gate) held = state.Configuration.Transcribers.Where(t => request.SessionIds.Count == 0 || request.SessionIds.Contains(t.SessionId)).ToList();
        foreach (var transcriber in held)
            await responseStream.WriteAsync(new TranscriptEvent { Status = StatusOf(transcriber.SessionId) });
    }
}
