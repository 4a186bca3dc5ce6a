// CoreStandIn: the playback reads and moves of the stand-in core's audio files that the server's
// audio playback screen calls - positions (whether each loaded file plays; the stand-in plays
// nothing, so no time passes), seek and loop, each answered for the files the configuration holds.
// See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class AudioFileServiceImpl
{
    public override Task<GetAudioFilePositionResponse> GetAudioFilePosition(GetAudioFilePositionRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetAudioFilePositionResponse
            {
                UserData = request.UserData,
                Positions =
                {
                    state.Configuration.AudioFiles
                        .Where(f => request.SessionIds.Count == 0 || request.SessionIds.Contains(f.SessionId))
                        .Select(f => new AudioFilePosition { SessionId = f.SessionId, IsPlaying = media.PlayingAudioFiles.Contains(f.SessionId) }),
                },
            });
    }

    public override Task<SeekAudioFileResponse> SeekAudioFile(SeekAudioFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new SeekAudioFileResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.Positions.Select(p => p.SessionId), IsHeld, _ => { }) } });
    }

    public override Task<SetAudioFileRepeatResponse> SetAudioFileRepeat(SetAudioFileRepeatRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new SetAudioFileRepeatResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.Files.Select(f => f.SessionId), IsHeld, _ => { }) } });
    }
}
