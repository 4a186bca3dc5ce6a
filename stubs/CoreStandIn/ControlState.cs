// CoreStandIn: what the stand-in core holds for its control calls beside the configuration -
// network settings, source routes, its data folder, its version and update packages, speech
// models and running transcribers, SDP records, automation events and monitor tokens. See
// Program.cs.
using System.Threading.Channels;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class ControlState
{
    /// <summary>Taken on every read and write of the state below.</summary>
    public object Gate { get; } = new();

    public NetworkSettings Network { get; set; } = new();

    /// <summary>The source routes asked for (none applied), each with the commands that undo it.</summary>
    public List<(SourceRoute Route, List<string> RemoveCommands)> SourceRoutes { get; } = new();

    /// <summary>The data folder archive last restored, byte for byte; null before the first.</summary>
    public byte[]? DataFolder { get; set; }

    /// <summary>The version an applied update recorded as this core's own; null runs the build's.</summary>
    public string? Version { get; set; }

    /// <summary>Uploaded packages checked against their manifest and not yet applied, by package id.</summary>
    public Dictionary<string, string> StagedVersions { get; } = new();

    public GetUpdateStatusResponse Update { get; } = new();

    public Dictionary<string, SpeechModel> SpeechModels { get; } = new();

    /// <summary>The transcribers started and not stopped since.</summary>
    public HashSet<uint> RunningTranscribers { get; } = new();

    public Dictionary<string, CancellationTokenSource> SpeechTransfers { get; } = new();

    public SpeechToTextSettings SpeechSettings { get; set; } = new();

    /// <summary>The SDP records heard by the scan, by announcement (origin and message id).</summary>
    public Dictionary<string, byte[]> SdpRecords { get; } = new();

    public CancellationTokenSource? SdpScan { get; set; }

    public List<ChannelWriter<byte[]>> SdpFollowers { get; } = new();

    public List<ChannelWriter<AutomationEvent>> AutomationFollowers { get; } = new();

    /// <summary>The monitor tokens handed out: who asked and until when.</summary>
    public Dictionary<string, (string RequestedBy, long ExpiresUnixMs)> MonitorTokens { get; } = new();

    /// <summary>A follower of <paramref name="followers"/> until the returned action removes it.</summary>
    public (ChannelReader<T> Reader, Action Stop) Follow<T>(List<ChannelWriter<T>> followers)
    {
        var channel = Channel.CreateUnbounded<T>();
        lock (Gate) followers.Add(channel.Writer);
        return (channel.Reader, () => { lock (Gate) followers.Remove(channel.Writer); });
    }

    public void Tell<T>(List<ChannelWriter<T>> followers, T item)
    {
        lock (Gate) foreach (var follower in followers) follower.TryWrite(item);
    }
}
