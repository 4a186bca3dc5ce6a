/*
 * Exposes two authorized WebSocket endpoints: a general client socket handed to WebsocketsService,
 * and a per-instance monitor socket relayed by InstanceMonitorRelay. Both answer 400 to
 * non-WebSocket requests and link request abort with application shutdown into one token, so a
 * socket ends when either the client leaves or the host stops.
 */
using System.Net.WebSockets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using ValbeLia.WebServer.Services;
using Microsoft.AspNetCore.Mvc;

namespace ValbeLia.WebServer.Controllers;

[Route("api/[controller]/[Action]")]
public class WebsocketController : ControllerBase
{
    private readonly IHostApplicationLifetime _lifetime;
    private readonly LiveStreamViewers _liveStreamViewers;
    private readonly QuameniaInstanceManager _quameniaInstanceManager;
    private readonly AppDbContext _context;
    private readonly ILogger<WebsocketController> _logger;
    private readonly WebsocketsService _websockets;

    public WebsocketController(
        IHostApplicationLifetime lifetime,
        LiveStreamViewers liveStreamViewers,
        QuameniaInstanceManager quameniaInstanceManager,
        AppDbContext context,
        ILogger<WebsocketController> logger, WebsocketsService websockets)
    {
        _websockets = websockets;
        _lifetime = lifetime;
        _liveStreamViewers = liveStreamViewers;
        _quameniaInstanceManager = quameniaInstanceManager;
        _context = context;
        _logger = logger;
    }

    [Authorize]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task GetWs()
    {
        if (HttpContext.WebSockets.IsWebSocketRequest)
        {
            using (var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync())
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(HttpContext.RequestAborted, _lifetime.ApplicationStopping))
            {
                var clientId = HttpContext.Request.Query["clientId"].ToString();
                // clientId comes from the query string and is empty when absent; the finally block
                // passes the same value to ClientDisconnected even if HandleConnection throws,
                // keeping the viewer count balanced.
                _liveStreamViewers.ClientConnected(clientId);

                try
                {
                    await _websockets.HandleConnection(webSocket, cts.Token);
                }
                finally
                {
                    _liveStreamViewers.ClientDisconnected(clientId);
                }
            }
        }
        else
        {
            HttpContext.Response.StatusCode = 400;
        }
    }

    [Authorize(Policy = "QuameniaInstances_Read")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("{id:long}")]
    public async Task Monitor(long id)
    {
        if (!HttpContext.WebSockets.IsWebSocketRequest)
        {
            HttpContext.Response.StatusCode = 400;
            return;
        }

        // Both the live client and the stored HttpPort are checked before accepting, so an unknown
        // or unconfigured instance is refused with 404 during the handshake instead of opening a
        // socket that cannot be served.
        var client = _quameniaInstanceManager.GetClient(id);
        var httpPort = await _context.QuameniaInstance
            .Where(instance => instance.Id == id)
            .Select(instance => instance.HttpPort)
            .FirstOrDefaultAsync();
        if (client == null || httpPort == null)
        {
            HttpContext.Response.StatusCode = 404;
            return;
        }

        using var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(HttpContext.RequestAborted, _lifetime.ApplicationStopping);
        // Runs until the relay returns or the linked token is cancelled; a user with no name is
        // passed on as "admin".
        await InstanceMonitorRelay.Run(
            webSocket,
            client,
            httpPort.Value,
            User.Identity?.Name ?? "admin",
            _logger,
            cts.Token);
    }
}
