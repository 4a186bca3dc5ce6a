using Microsoft.Extensions.Hosting;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer;

/// <summary>
/// Closes every open WebSocket while the host is still standing, so the server's own immediate
/// shutdown finds nothing to abort.
/// </summary>
/// <remarks>
/// See <see cref="WebsocketsService.CloseAllConnectionsAsync" />. The ordering has to be
/// <c>StoppingAsync</c>: by <c>StopAsync</c> the server has started closing its own connections,
/// which races the close handshake and loses.
/// </remarks>
public class WebSocketShutdownService(WebsocketsService websockets) : IHostedLifecycleService
{
    public Task StartingAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    public Task StartedAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <summary>
    /// The close runs here while the host is still standing.
    /// </summary>
    public Task StoppingAsync(CancellationToken cancellationToken) =>
        websockets.CloseAllConnectionsAsync();

    /// <summary>
    /// Repeat call is a no-op because of the _closing guard, kept for hosts that skip the lifecycle
    /// stages.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken) =>
        websockets.CloseAllConnectionsAsync();

    public Task StoppedAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
