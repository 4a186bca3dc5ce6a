/*
 * Pairs one open socket with the set of channels it subscribes to.
 */
using System.Net.WebSockets;
using ValbeLia.WebServer.Models;

namespace ValbeLia.WebServer.Services;

public class WebSocketConnection
{
    public WebSocket Socket { get; set; } = null!;

    public HashSet<WebSocketChannel> Subscriptions { get; set; } = new();
}
