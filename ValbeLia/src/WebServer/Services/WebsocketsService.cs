using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text.Json;
using ValbeLia.WebServer.Models;

namespace ValbeLia.WebServer.Services;

public sealed class WebsocketsService
{
    /// <summary>Channels whose payload must never be replayed on subscribe.</summary>
    private static readonly HashSet<WebSocketChannel> UncachedChannels =
    [
        WebSocketChannel.InstanceSystemEvents
    ];

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
    };

    /// <summary>
    /// How long the close handshake may block shutdown, even when a client is not reading.
    /// </summary>
    private static readonly TimeSpan ShutdownCloseTimeout = TimeSpan.FromSeconds(2);

    /// <summary>
    /// How long <see cref="CloseAllConnectionsAsync"/> waits for in-flight broadcast sends to
    /// drain before proceeding to the close handshake.
    /// </summary>
    private static readonly TimeSpan ShutdownSendWaitTimeout = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Used as a concurrent set. The byte value is ignored.
    /// </summary>
    private readonly ConcurrentDictionary<WebSocketConnection, byte> Connections = new();
    /// <summary>
    /// Holds the last payload per channel for replay. Guarded by Sem.
    /// </summary>
    private readonly Dictionary<WebSocketChannel, object> LastPayloadByChannel = new();
    /// <summary>
    /// Serialises subscription changes, the payload cache and broadcasts, so a new subscriber never
    /// misses an update between replay and the next broadcast.
    /// </summary>
    private readonly SemaphoreSlim Sem = new(1, 1);
    private readonly CancellationTokenSource ShutdownCts = new();
    /// <summary>
    /// Set to 1 once shutdown starts. Read by new handlers so they do not register after the sweep.
    /// </summary>
    private int _closing;

    /// <summary>
    /// Closes every connected WebSocket before the process exits. Safe to call more than once.
    /// </summary>
    /// <remarks>
    /// This runs before the server tears connections down, so sockets are closed with a proper
    /// close frame while everything is still standing, and each handler's close completes
    /// cleanly instead of surfacing as a receive exception. Whatever is still connected after
    /// the timebox is aborted.
    /// </remarks>
    public async Task CloseAllConnectionsAsync()
    {
        // Both StoppingAsync and StopAsync call this, so only the first call does the work.
        if (Interlocked.Exchange(ref _closing, 1) == 1)
        {
            return;
        }

        // If a stuck broadcast holds the semaphore beyond the timeout, the handshake is skipped
        // and connections go straight to abort.
        var semAcquired = await Sem.WaitAsync(ShutdownSendWaitTimeout);
        try
        {
            if (semAcquired)
            {
                using var closeCts = new CancellationTokenSource(ShutdownCloseTimeout);
                var closeTasks = Connections.Keys
                    .Where(c => c.Socket.State == WebSocketState.Open)
                    .Select(async c =>
                    {
                        try
                        {
                            await c.Socket.CloseOutputAsync(
                                WebSocketCloseStatus.EndpointUnavailable,
                                "Server shutting down",
                                closeCts.Token);
                        }
                        catch
                        {
                            // The socket may already be gone, or this client may not be reading
                            // its close. Either way, nothing more to do with this connection.
                        }
                    });

                await Task.WhenAll(closeTasks);

                // Give each handler a chance to read the peer's close frame and return.
                while (!Connections.IsEmpty && !closeCts.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(50, closeCts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // Timebox elapsed; fall through and abort whatever remains.
                    }
                }
            }
        }
        finally
        {
            // Cancelling unblocks every pending receive and send. It runs in finally so shutdown
            // proceeds even if the handshake throws.
            await ShutdownCts.CancelAsync();
            if (semAcquired)
            {
                Sem.Release();
            }
        }

        // Anything that refused or missed the handshake must not be left for the server to
        // close on its own.
        foreach (var connection in Connections.Keys)
        {
            try
            {
                connection.Socket.Abort();
            }
            catch
            {
                // Already closed.
            }
        }
    }

    public async Task HandleConnection(WebSocket webSocket, CancellationToken cancellationToken = default)
    {
        var connection = new WebSocketConnection
        {
            Socket = webSocket
        };

        // Messages larger than 4 KiB arrive in several reads, and each read is parsed separately.
        var buffer = new byte[1024 * 4];

        // Shutdown may have already run CloseAllConnectionsAsync before this handler was
        // scheduled, in which case this socket is open but nobody will ever close it.
        if (Volatile.Read(ref _closing) == 1 || ShutdownCts.IsCancellationRequested)
        {
            webSocket.Abort();
            return;
        }

        try
        {
            // Registered before the first receive so a concurrent shutdown sweep sees this socket.
            Connections.TryAdd(connection, 0);

            var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), ShutdownCts.Token);

            while (!result.CloseStatus.HasValue && !cancellationToken.IsCancellationRequested)
            {
                var message = System.Text.Encoding.UTF8.GetString(buffer, 0, result.Count);
                await HandleMessage(connection, message);

                result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), ShutdownCts.Token);
            }

            if (result.CloseStatus.HasValue && webSocket.State == WebSocketState.CloseReceived)
            {
                // Deliberately not the callers' cancellation token: that one fires the instant
                // the server is asked to stop, which would abort this close handshake mid-flight
                // and surface as "remote party closed the WebSocket connection without
                // completing the close handshake" on the client instead of a clean close.
                await webSocket.CloseAsync(
                    result.CloseStatus.Value,
                    result.CloseStatusDescription,
                    ShutdownCts.Token);
            }
        }
        catch (OperationCanceledException)
        {
            // The callers' cancellation token fires whenever the server aborts its connections
            // for shutdown. Throwing out of a terminal middleware back into the server aborts the
            // socket again and tears the host down; the connection is already over either way.
        }
        catch (WebSocketException)
        {
            // The peer vanished without a close handshake, which is routine and leaves nothing to do.
        }
        catch (Exception ex)
        {
            Console.WriteLine($"WebSocket error: {ex}");
        }
        finally
        {
            // Removing the connection lets the shutdown wait loop see an empty set and finish
            // early.
            Connections.TryRemove(connection, out _);
        }
    }

    private async Task HandleMessage(WebSocketConnection connection, string message)
    {
        try
        {
            var request = JsonSerializer.Deserialize<WebSocketSubscription>(message, JsonOptions);
            // A JSON literal null deserialises to null and is ignored.
            if (request == null) return;

            if (request.Action == WebSocketSubscriptionAction.Unsubscribe)
            {
                await Sem.WaitAsync();
                try
                {
                    connection.Subscriptions.Remove(request.Channel);
                }
                finally
                {
                    Sem.Release();
                }

                return;
            }

            await Sem.WaitAsync();
            // Read and replayed under the lock, as broadcasts send under it, so the replay never
            // overlaps a broadcast on this socket nor arrives after a newer payload.
            try
            {
                connection.Subscriptions.Add(request.Channel);

                if (LastPayloadByChannel.TryGetValue(request.Channel, out object? cachedPayload) &&
                    connection.Socket.State == WebSocketState.Open)
                {
                    await SendMessage(connection.Socket, request.Channel, cachedPayload!);
                }
            }
            finally
            {
                Sem.Release();
            }
        }
        catch (OperationCanceledException)
        {
            // Shutdown or connection loss interrupted this message handling pass.
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error handling message: {ex}");
            var error = new ValbeLia.WebServer.Models.WebSocketError
            {
                Message = "Failed to process message", Details = ex.Message
            };
            var errorJson = JsonSerializer.Serialize(error, JsonOptions);
            var errorBytes = System.Text.Encoding.UTF8.GetBytes(errorJson);
            // If this send fails, the exception escapes to HandleConnection's general catch.
            await connection.Socket.SendAsync(
                new ArraySegment<byte>(errorBytes),
                WebSocketMessageType.Text,
                endOfMessage: true,
                ShutdownCts.Token);
        }
    }

    public async Task BroadcastMessage<T>(WebSocketChannel channel, T payload)
    {
        var message = new WebSocketMessage<T> { Channel = channel, Payload = payload };
        // Tracks whether the semaphore was taken, so a serialisation failure before the wait does
        // not release it.
        var semAcquired = false;
        try
        {
            var json = JsonSerializer.Serialize(message, JsonOptions);
            var messageBytes = System.Text.Encoding.UTF8.GetBytes(json);

            await Sem.WaitAsync();
            semAcquired = true;
            if (!UncachedChannels.Contains(channel))
            {
                // Cached even when there are no subscribers, so the first subscriber gets the
                // latest value.
                LastPayloadByChannel[channel] = payload!;
            }

            var tasks = Connections.Keys
                .Where(c => c.Subscriptions.Contains(channel))
                .Select(async connection =>
                {
                    if (connection.Socket.State == WebSocketState.Open)
                    {
                        await connection.Socket.SendAsync(
                            new ArraySegment<byte>(messageBytes),
                            WebSocketMessageType.Text,
                            endOfMessage: true,
                            ShutdownCts.Token);
                    }
                });
            // One slow client holds the semaphore for the whole broadcast, which blocks subscribes
            // and can make shutdown skip its handshake.
            await Task.WhenAll(tasks);
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            if (semAcquired)
            {
                Sem.Release();
            }
        }
    }

    private Task SendMessage(WebSocket socket, WebSocketChannel channel, object payload)
    {
        var message = new WebSocketMessage<object> { Channel = channel, Payload = payload };
        var json = JsonSerializer.Serialize(message, JsonOptions);
        var messageBytes = System.Text.Encoding.UTF8.GetBytes(json);

        return socket.SendAsync(
            new ArraySegment<byte>(messageBytes),
            WebSocketMessageType.Text,
            endOfMessage: true,
            ShutdownCts.Token);
    }
}
