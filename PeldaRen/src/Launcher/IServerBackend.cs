using System;

namespace PeldaRen.Launcher;

/// <summary>
/// What the launcher controls the server through: an installed service (systemd unit or
/// Windows service). Tick is called about once a second from the launcher's loop.
/// </summary>
public interface IServerBackend
{
    LauncherMode Mode { get; }

    /// <summary>
    /// Whether Start, Stop and Restart are offered.
    /// </summary>
    bool CanControl { get; }

    void Start();
    void Stop();
    void Restart();

    /// <summary>
    /// Called once when the launcher exits; waits briefly for commands still running.
    /// </summary>
    void Shutdown();

    /// <summary>
    /// The server's state as the backend sees it. <paramref name="serverUp"/> tells whether the
    /// server answers at <paramref name="serverUri"/>.
    /// </summary>
    BackendStatus Tick(bool serverUp, Uri serverUri);

    void ShowLogs();
}

public enum LauncherMode
{
    /// <summary>
    /// The server runs as an installed service.
    /// </summary>
    Service,
}

public enum ServerState
{
    Running,
    Starting,
    Stopped,
    Failed,
    Restarting,
}

/// <summary>
/// A state and a short detail ("stopping", "exited with code 3", a control error), empty when
/// there is nothing to add.
/// </summary>
public sealed record BackendStatus(ServerState State, string Detail);
