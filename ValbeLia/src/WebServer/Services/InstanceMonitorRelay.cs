using System.Net.WebSockets;
using Microsoft.Extensions.Logging;

namespace ValbeLia.WebServer.Services;

/// <summary>
/// Relays a signed-in browser's websocket to the monitor websocket of a core's web panel: a
/// short-lived monitor token is asked of the core over gRPC (CreateMonitorToken, in the name of the
/// signed-in user), the panel's socket on the core's HTTP port is opened with it, and frames are
/// copied both ways until either side closes or the token is cancelled.
/// </summary>
public static class InstanceMonitorRelay
{
    public const string MonitorPath = "/monitor";

    public static async Task Run(WebSocket browser, AudioEngineGrpcClient client, int httpPort, string requestedBy,
        ILogger logger, CancellationToken cancellationToken)
    {
        using var core = new ClientWebSocket();
        try
        {
            var token = await client.CreateMonitorToken(requestedBy, cancellationToken);
            var host = new Uri(client.ServiceEndpoint).Host;
            var target = new UriBuilder("ws", host, httpPort, MonitorPath)
            {
                Query = "token=" + Uri.EscapeDataString(token.Token)
            }.Uri;
            await core.ConnectAsync(target, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Monitor relay to {Endpoint} could not be opened.", client.ServiceEndpoint);
            await CloseQuietly(browser, WebSocketCloseStatus.EndpointUnavailable, "core monitor unavailable");
            return;
        }

        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var up = Pump(browser, core, linked.Token);
        var down = Pump(core, browser, linked.Token);
        await Task.WhenAny(up, down);
        linked.Cancel();
        await CloseQuietly(core, WebSocketCloseStatus.NormalClosure, "relay closed");
        await CloseQuietly(browser, WebSocketCloseStatus.NormalClosure, "relay closed");
    }

    private static async Task Pump(WebSocket from, WebSocket to, CancellationToken cancellationToken)
    {
        var buffer = new byte[16 * 1024];
        try
        {
            while (from.State == WebSocketState.Open && to.State == WebSocketState.Open)
            {
                var result = await from.ReceiveAsync(buffer, cancellationToken);
                if (result.MessageType == WebSocketMessageType.Close)
                    return;
                await to.SendAsync(new ArraySegment<byte>(buffer, 0, result.Count), result.MessageType,
                    result.EndOfMessage, cancellationToken);
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException or WebSocketException)
        {
        }
    }

    private static async Task CloseQuietly(WebSocket socket, WebSocketCloseStatus status, string description)
    {
        try
        {
            if (socket.State is WebSocketState.Open or WebSocketState.CloseReceived)
                await socket.CloseAsync(status, description, CancellationToken.None);
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
        }
    }
}
