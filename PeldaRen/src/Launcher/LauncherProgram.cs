using System;
using System.Threading.Tasks;

namespace PeldaRen.Launcher;

/// <summary>
/// The --launcher entry: a console control panel over the installed service, the systemd unit
/// on Linux or the Windows service. It shows the server's state when it changes and takes
/// one command a line: start, stop, restart, logs, quit.
/// </summary>
public static class LauncherProgram
{
    /// <summary>
    /// One service name on every system: the one the Windows installer gives it. A const is
    /// copied in at build time, so reading it loads nothing Windows-only.
    /// </summary>
#pragma warning disable CA1416
    private const string ServiceName = InstallerActions.ServiceName;
#pragma warning restore CA1416

    public static int Run(string stateDirectory)
    {
        Log.Initialize(stateDirectory, "launcher.log");
        var serverUri = ServerSettings.ResolveServerUri();
        var (backend, name) = CreateBackend();
        if (backend is null)
        {
            Console.WriteLine($"No Quamenia Admin service is installed: {name}.");
            return 1;
        }

        Log.Write($"Launcher controlling {name}");
        Console.WriteLine($"Quamenia Admin {backend.Mode.ToString().ToLowerInvariant()}: {name}, server at {serverUri}");
        Console.WriteLine(backend.CanControl ? "Commands: start, stop, restart, logs, quit" : "Commands: logs, quit");
        try
        {
            var line = Task.Run(Console.ReadLine);
            string? shown = null;
            while (true)
            {
                var serverUp = ServerSupervisor.AnswersAsync(serverUri, default).GetAwaiter().GetResult();
                var status = backend.Tick(serverUp, serverUri);
                var text = status.Detail.Length == 0 ? status.State.ToString() : $"{status.State} ({status.Detail})";
                if (text != shown)
                {
                    Console.WriteLine("Server: " + text);
                    shown = text;
                }

                if (!line.Wait(TimeSpan.FromSeconds(1)))
                {
                    continue;
                }
                var command = line.Result?.Trim().ToLowerInvariant();
                // The end of input quits like "quit".
                if (command is null or "quit")
                {
                    return 0;
                }
                line = Task.Run(Console.ReadLine);
                switch (command)
                {
                    case "start" when backend.CanControl:
                        backend.Start();
                        break;
                    case "stop" when backend.CanControl:
                        backend.Stop();
                        break;
                    case "restart" when backend.CanControl:
                        backend.Restart();
                        break;
                    case "logs":
                        backend.ShowLogs();
                        break;
                    case "":
                        break;
                    default:
                        Console.WriteLine("Unknown command: " + command);
                        break;
                }
            }
        }
        finally
        {
            backend.Shutdown();
            (backend as IDisposable)?.Dispose();
        }
    }

    /// <summary>
    /// The backend for this OS when its service is installed, with what it controls (or looked
    /// for) in words.
    /// </summary>
    private static (IServerBackend?, string) CreateBackend()
    {
        if (OperatingSystem.IsWindows())
        {
            return (WindowsServiceBackend.TryCreate([ServiceName]), $"the Windows service {ServiceName}");
        }
        if (OperatingSystem.IsLinux())
        {
            return (SystemdServiceBackend.TryCreate(ServiceName), $"the systemd unit {ServiceName}.service");
        }
        return (null, "no service backend on this system");
    }
}
