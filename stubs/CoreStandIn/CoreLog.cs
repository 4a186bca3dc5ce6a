// CoreStandIn: the stand-in core's own log - a line for every call it is sent (a warning when the
// call fails), kept in memory for DiagnosticService.StreamLogs, which replays it and follows it.
// See Program.cs.
using System.Threading.Channels;
using Grpc.Core;
using Grpc.Core.Interceptors;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class CoreLog
{
    private const int Kept = 1000;
    private readonly List<StreamLogsResponse> _entries = new();
    private readonly List<ChannelWriter<StreamLogsResponse>> _followers = new();

    public void Write(LogSeverity severity, string message)
    {
        var now = DateTimeOffset.UtcNow;
        var entry = new StreamLogsResponse
        {
            TimestampSeconds = now.ToUnixTimeSeconds(),
            TimestampNanos = (int)(now.ToUnixTimeMilliseconds() % 1000 * 1_000_000),
            Severity = severity,
            Message = message,
        };
        lock (_entries)
        {
            _entries.Add(entry);
            if (_entries.Count > Kept) _entries.RemoveAt(0);
            foreach (var follower in _followers) follower.TryWrite(entry);
        }
    }

    /// <summary>The entries kept so far, then every new one, until the follower is disposed.</summary>
    public (IReadOnlyList<StreamLogsResponse> Kept, ChannelReader<StreamLogsResponse> New, IDisposable Stop) Follow()
    {
        var channel = Channel.CreateUnbounded<StreamLogsResponse>();
        lock (_entries)
        {
            _followers.Add(channel.Writer);
            return (_entries.ToList(), channel.Reader, new Unfollow(() => { lock (_entries) _followers.Remove(channel.Writer); }));
        }
    }

    private sealed class Unfollow(Action action) : IDisposable
    {
        public void Dispose() => action();
    }
}

/// <summary>Writes a log line for every call the stand-in is sent.</summary>
public sealed class CallLogInterceptor(CoreLog log) : Interceptor
{
    public override async Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context,
        UnaryServerMethod<TRequest, TResponse> continuation) =>
        await Logged(context, () => continuation(request, context));

    public override Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream,
        ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation) =>
        Logged(context, async () => { await continuation(request, responseStream, context); return 0; });

    public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream,
        ServerCallContext context, ClientStreamingServerMethod<TRequest, TResponse> continuation) =>
        await Logged(context, () => continuation(requestStream, context));

    public override Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream,
        IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation) =>
        Logged(context, async () => { await continuation(requestStream, responseStream, context); return 0; });

    private async Task<T> Logged<T>(ServerCallContext context, Func<Task<T>> call)
    {
        log.Write(LogSeverity.Info, $"{context.Method} from {context.Peer}");
        try
        {
            return await call();
        }
        catch (RpcException ex)
        {
            log.Write(LogSeverity.Warning, $"{context.Method} failed: {ex.StatusCode} {ex.Status.Detail}");
            throw;
        }
    }
}
