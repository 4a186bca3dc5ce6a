namespace PeldaRen;

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Photino.NET;
using PeldaRen.Launcher;

/// <summary>
/// The desktop window that hosts the Quamenia Admin management UI.
/// User-facing strings read "Quamenia Admin" throughout.
/// </summary>
public static class Program
{
    private static PhotinoWindow? _window;
    private static ServerSupervisor? _supervisor;
    private static ServerMode? _mode;
    private static int _connecting;
    private static bool _uiReady;

    [STAThread]
    public static int Main(string[] args)
    {
        // Installer helper runs (service creation, firewall rule, uninstall)
        // handle their action and exit.
        if (OperatingSystem.IsWindows() && InstallerActions.TryHandle(args, out var installerExitCode))
        {
            return installerExitCode;
        }

        var localState = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "garretor");
        // The launcher, the log, the supervisor and the webview's files all use this directory.
        Directory.CreateDirectory(localState);

        // Launcher mode has its own entry point.
        if (args.Contains("--launcher"))
        {
            return LauncherProgram.Run(localState);
        }

        // The "Global\" name makes the mutex machine-wide across sessions. A second desktop exits
        // with 0 before its log is opened; --stop-server exits with 1, as it stopped nothing.
        using var singleInstance = new Mutex(true, "Global\\GarreTor", out var createdNew);
        if (!createdNew)
        {
            return args.Contains("--stop-server") ? 1 : 0;
        }

        Log.Initialize(localState);
        Log.Write("Starting " + string.Join(" ", args));

        using var supervisor = new ServerSupervisor(localState);
        _supervisor = supervisor;

        // Exits with 0 when a recorded server was stopped and 1 otherwise. No window is created.
        if (args.Contains("--stop-server"))
        {
            return StopServerFromCommandLine(supervisor);
        }

        var icon = Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "app.ico" : "app.png");
        _window = new PhotinoWindow()
            .SetTitle("Quamenia Admin")
            .SetUseOsDefaultSize(false)
            .SetSize(1400, 900)
            .SetMinSize(900, 600)
            .Center()
            .SetResizable(true)
            .SetContextMenuEnabled(true)
            .SetDevToolsEnabled(false)
            .SetTemporaryFilesPath(Path.Combine(localState, "webview"))
            .RegisterWebMessageReceivedHandler(OnWebMessage)
            .RegisterWindowClosingHandler((_, _) => OnClosing())
            .SetIgnoreCertificateErrorsEnabled(TrustsLocalCertificates(ServerSettings.ResolveServerUri()))
            .LoadRawString(Pages.ShellHtml);

        if (File.Exists(icon))
        {
            _window.SetIconFile(icon);
        }

        _window.WaitForClose();
        return 0;
    }

    /// <summary>
    /// A local HTTPS server may use a self-signed certificate (the generated
    /// default), which Photino rejects outright. Certificate errors are only
    /// waved through for localhost.
    /// </summary>
    private static bool TrustsLocalCertificates(Uri uri) =>
        uri.Scheme == Uri.UriSchemeHttps && uri.IsLoopback;

    private static void BeginConnect()
    {
        // Exchange returns the previous value, so only the first of overlapping "ready"/"retry"
        // messages starts a connect.
        if (Interlocked.Exchange(ref _connecting, 1) == 1)
        {
            return; // a connect is already running
        }

        _ = Task.Run(async () =>
        {
            try
            {
                // Runs off the UI thread. ReportStatus and Send reach the window through Invoke.
                var (uri, mode) = await _supervisor!.EnsureRunningAsync(ReportStatus, CancellationToken.None);
                _mode = mode;
                // From here on, OnWebMessage ignores everything except "open:" links.
                _uiReady = true;
                Log.Write($"Server ready at {uri} ({mode}); navigating");
                // Only a server this desktop launched is watched.
                if (mode == ServerMode.AppLaunched)
                {
                    _supervisor.WatchOwnedServer(Log.Write);
                }
                Send(Pages.Navigate(new Uri(uri, "?shell=desktop")));
            }
            catch (Exception ex)
            {
                Log.Write($"Connect failed: {ex}");
                // Only a ServerStartException message is shown as written. Anything else gets the
                // "Unexpected error" prefix.
                Send(Pages.Error(ex is ServerStartException start ? start.Message : "Unexpected error: " + ex.Message));
            }
            finally
            {
                // Re-enabled so Try again works after a failure.
                Interlocked.Exchange(ref _connecting, 0);
            }
        });
    }

    private static void ReportStatus(string status)
    {
        Log.Write(status);
        Send(Pages.Status(status));
    }

    private static void Send(string message)
    {
        try
        {
            // Invoke runs SendWebMessage on the window's thread. Failures, for instance after the
            // window is gone, are only logged.
            _window?.Invoke(() => _window.SendWebMessage(message));
        }
        catch (Exception ex)
        {
            Log.Write($"Sending message to the window failed: {ex}");
        }
    }

    private static void OnWebMessage(object? sender, string message)
    {
        // Trusted outside links are handed to the OS default browser.
        if (ExternalLinks.TryOpen(message))
        {
            return;
        }

        if (_uiReady)
        {
            return; // the navigated page may send its own messages
        }

        if (message == "ready" || message == "retry")
        {
            BeginConnect();
        }
    }

    private static bool OnClosing()
    {
        // Returning false lets the window close. Only a server launched and still owned by this
        // desktop is offered for shutdown.
        if (_mode != ServerMode.AppLaunched || _supervisor?.OwnsServer != true)
        {
            return false; // attached servers and remote hosts are never ours to stop
        }

        var answer = _window!.ShowMessage(
            "Quamenia Admin",
            "Keep the Quamenia Admin server running in the background?\n\nYes: scheduled events, federation and Core connections keep working.\nNo: the server stops when this window closes.",
            PhotinoDialogButtons.YesNoCancel,
            PhotinoDialogIcon.Question);

        switch (answer)
        {
            case PhotinoDialogResult.Cancel:
                return true; // closing cancelled, window stays open
            case PhotinoDialogResult.No:
                _supervisor.StopOwnedServer();
                return false;
            // Yes and any other result leave the server running.
            default: // window closes, server keeps running
                return false;
        }
    }

    private static int StopServerFromCommandLine(ServerSupervisor supervisor)
    {
        return supervisor.StopPreviouslyLaunchedServer() ? 0 : 1;
    }
}
