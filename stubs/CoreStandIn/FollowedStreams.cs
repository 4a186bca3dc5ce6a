// CoreStandIn: what the stand-in core's server streams are built on - a stream that follows held
// state (read four times a second, written when it changed) and a feed of events that happen once
// (an incoming call, a DTMF digit). See Program.cs.
using System.Threading.Channels;
using Google.Protobuf;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

internal static class Follow
{
    /// <summary>Writes what <paramref name="read"/> gives now, and again each time it differs, until the call ends.</summary>
    public static Task Snapshots<T>(ServerCallContext context, Func<T> read, Func<T, Task> write) where T : class, IMessage<T>
    {
        T? last = null;
        return Poll(context, async () =>
        {
            var now = read();
            if (!now.Equals(last)) await write(last = now);
        });
    }

    /// <summary>
    /// Writes each keyed item that appears, changes or goes after the call starts (or, with
    /// <paramref name="fromEmpty"/>, each item held at the start too), with the change it went
    /// through (a destroyed item as it was last), until the call ends.
    /// </summary>
    public static Task Changes<TKey, T>(ServerCallContext context, Func<Dictionary<TKey, T>> read, Func<TypeOfChange, T, Task> write,
        bool fromEmpty = false) where TKey : notnull where T : class, IMessage<T>
    {
        var last = fromEmpty ? [] : read();
        return Poll(context, async () =>
        {
            var now = read();
            foreach (var (key, item) in now)
                if (!last.TryGetValue(key, out var was) || !was.Equals(item))
                    await write(was is null ? TypeOfChange.Create : TypeOfChange.Update, item);
            foreach (var (key, item) in last)
                if (!now.ContainsKey(key))
                    await write(TypeOfChange.Destroy, item);
            last = now;
        });
    }

    private static async Task Poll(ServerCallContext context, Func<Task> tick)
    {
        try
        {
            while (true)
            {
                await tick();
                await Task.Delay(250, context.CancellationToken);
            }
        }
        catch (Exception) when (context.CancellationToken.IsCancellationRequested)
        {
        }
    }
}

/// <summary>Events handed to every stream listening when they happen; nothing is kept for later listeners.</summary>
public sealed class Feed<T>
{
    private readonly List<ChannelWriter<T>> _listeners = [];

    public void Publish(T item)
    {
        lock (_listeners)
            foreach (var listener in _listeners) listener.TryWrite(item);
    }

    /// <summary>Writes what <paramref name="first"/> gives once listening, then each event, until the call ends.</summary>
    public async Task Follow(ServerCallContext context, Func<T, Task> write, Func<IEnumerable<T>>? first = null)
    {
        var channel = Channel.CreateUnbounded<T>();
        lock (_listeners) _listeners.Add(channel.Writer);
        try
        {
            foreach (var item in first?.Invoke() ?? [])
                await write(item);
            await foreach (var item in channel.Reader.ReadAllAsync(context.CancellationToken))
                await write(item);
        }
        catch (Exception) when (context.CancellationToken.IsCancellationRequested)
        {
        }
        finally
        {
            lock (_listeners) _listeners.Remove(channel.Writer);
        }
    }
}
