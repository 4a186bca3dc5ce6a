/*
 * Serves two authorized WebSocket endpoints. GetWs accepts a socket and registers the query-string
 * client id with LiveStreamViewers. It hands the socket to WebsocketsService until that returns,
 * then unregisters the client. Monitor looks up the instance's client and stored HTTP port and
 * answers 404 if either is missing; otherwise it relays the socket through InstanceMonitorRelay.
 * Both endpoints link request abort and application stopping into one token, so a connection ends
 * on either.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Because of [Action] in the template, the action name is part of the path, so GetWs is reached at
/// api/Websocket/GetWs and Monitor at api/Websocket/Monitor/{id}.
/// </summary>
[Route("api/[controller]/[Action]")]
public class WebsocketController : ControllerBase
{
    private readonly IHostApplicationLifetime _lifetime;
    private readonly LiveStreamViewers _liveStreamViewers;
    private readonly AtherInstanceManager _atherInstanceManager;
    /// <summary>
    /// Only Monitor uses the database context, to read the instance's HTTP port.
    /// </summary>
    private readonly AppDbContext _context;
    private readonly ILogger<WebsocketController> _logger;
    private readonly WebsocketsService _websockets;


    public WebsocketController(IHostApplicationLifetime lifetime, LiveStreamViewers liveStreamViewers,
        AtherInstanceManager atherInstanceManager, AppDbContext context, ILogger<WebsocketController> logger, WebsocketsService websockets)
    {
        _websockets = websockets;
        _lifetime = lifetime;
        _liveStreamViewers = liveStreamViewers;
        _atherInstanceManager = atherInstanceManager;
        _context = context;
        _logger = logger;
    }


    [Authorize]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task GetWs()
    {
        if (HttpContext.WebSockets.IsWebSocketRequest)
        {
            using var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync();
            // The linked token cancels when the client drops or the host starts shutting down, so
            // a long-lived socket cannot hold up shutdown.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(HttpContext.RequestAborted,
                _lifetime.ApplicationStopping);

            // A request without clientId yields an empty string, and that same value is passed to
            // both the connect and disconnect calls.
            var clientId = HttpContext.Request.Query["clientId"].ToString();
            _liveStreamViewers.ClientConnected(clientId);
            try
            {
                await _websockets.HandleConnection(webSocket, cts.Token);
            }
            finally
            {
                // Runs even when the handler throws or is cancelled, so the viewer count is not
                // left raised by a broken connection.
                _liveStreamViewers.ClientDisconnected(clientId);
            }
        }
        else
        {
            HttpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    // Any method: a browser on HTTP/2 opens the socket with CONNECT, not GET.
    [Route("{id:long}")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task Monitor(long id)
    {
        if (!HttpContext.WebSockets.IsWebSocketRequest)
        {
            HttpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        // Lookups happen before the socket is accepted, because once the upgrade has completed a
        // 404 status can no longer be sent.
        var client = _atherInstanceManager.GetClient(id);
        // The port is read as nullable, so a missing row reads as null here.
        var httpPort = await _context.AtherInstance.Where(instance => instance.Id == id)
            .Select(instance => (int?)instance.HttpPort).FirstOrDefaultAsync();
        if (client is null || httpPort is null)
        {
            HttpContext.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        using var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(HttpContext.RequestAborted,
            _lifetime.ApplicationStopping);
        // The relay is given the signed-in user's name, or "admin" when the identity has no name.
        await InstanceMonitorRelay.Run(webSocket, client, httpPort.Value, User.Identity?.Name ?? "admin",
            _logger, cts.Token);
    }
}
