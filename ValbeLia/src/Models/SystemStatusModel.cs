/*
 * Tracks two worker-running flags and pushes the whole model on the SystemStatus websocket channel
 * whenever either flag is assigned, even to the value it already holds, so subscribers see both
 * flags together.
 */
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Models;

public class SystemStatusModel
{
    private readonly WebsocketsService _websockets;

    private bool _grpcWorkerRunning;
    private bool _networkManagerWorkerRunning;

    public SystemStatusModel(WebsocketsService websockets)
    {
        _websockets = websockets;
    }

    /// <summary>
    /// Both flags are required, so each assignment in the object initializer broadcasts while the
    /// model is being created.
    /// </summary>
    public required bool GrpcWorkerRunning
    {
        get => _grpcWorkerRunning;
        set
        {
            _grpcWorkerRunning = value;
            NotifyUpdate();
        }
    }

    public required bool NetworkManagerWorkerRunning
    {
        get => _networkManagerWorkerRunning;
        set
        {
            _networkManagerWorkerRunning = value;
            NotifyUpdate();
        }
    }

    private void NotifyUpdate()
    {
        _websockets.BroadcastMessage<SystemStatusModel>(WebSocketChannel.SystemStatus, this);
    }
}
