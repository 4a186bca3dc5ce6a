/*
 * Runs the desktop launcher. Installer flags are handled first, then a machine-wide mutex limits
 * the app to one window, and the log and supervisor are set up before a native web window shows
 * the shell page. The shell's 'ready' or 'retry' message starts one background connect, which
 * pushes its status and error text back to the shell and, on success, sends the window to the
 * server. Closing the window may ask whether a server this app launched should keep running.
 */
using Microsoft.Win32;
using Photino.NET;

namespace PeldaRen;

public static class Program
{
    private static PhotinoWindow? _window;
    private static ServerSupervisor? _supervisor;
    private static ServerMode? _mode;
    /// <summary>
    /// Holds 0 or 1 and is swapped atomically, so overlapping ready and retry messages start only
    /// one connect attempt.
    /// </summary>
    private static int _connecting;
    /// <summary>
    /// Set once the server answers. From then on the window shows the server's page, and every web
    /// message is ignored.
    /// </summary>
    private static bool _uiReady;

    [STAThread]
    public static int Main(string[] args)
    {
        // Checked before the single-instance mutex, so installer actions run even while a window
        // is open, and they exit without creating a window.
        if (OperatingSystem.IsWindows() && InstallerActions.TryHandle(args, out var installerExit))
            return installerExit;

        // The Global prefix makes the mutex visible across sessions, so a second launch from any
        // session exits at once, reporting 1 for --stop-server and 0 otherwise.
        using var mutex = new Mutex(true, @"Global\AtherAdminDesktop", out var firstInstance);
        if (!firstInstance)
        {
            // Another instance is already running.
            return args.Contains("--stop-server") ? 1 : 0;
        }

        var stateDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "ather-admin-desktop");
        Directory.CreateDirectory(stateDirectory);

        Log.Initialize(stateDirectory);
        Log.Write("Starting " + string.Join(" ", args));
        using var supervisor = new ServerSupervisor(stateDirectory);
        _supervisor = supervisor;

        if (args.Contains("--stop-server"))
            return StopServerFromCommandLine(supervisor);

        var icon = Path.Combine(AppContext.BaseDirectory,
            OperatingSystem.IsWindows() ? "app.ico" : "app.png");

        // Certificate errors are ignored only when the server URI resolved from settings at this
        // moment is loopback; a settings change takes effect at the next launch.
        _window = new PhotinoWindow()
            .SetTitle("Ather Admin")
            .SetUseOsDefaultSize(false)
            .SetSize(1400, 900)
            .SetMinSize(900, 600)
            .Center()
            .SetResizable(true)
            .SetContextMenuEnabled(true)
            .SetDevToolsEnabled(false)
            .SetTemporaryFilesPath(Path.Combine(stateDirectory, "webview"))
            .RegisterWebMessageReceivedHandler(OnWebMessage)
            .RegisterWindowClosingHandler((_, _) => OnClosing())
            .SetIgnoreCertificateErrorsEnabled(TrustsLocalCertificates(ServerSettings.ResolveServerUri()))
            .LoadRawString(Pages.ShellHtml);

        if (File.Exists(icon))
            _window.SetIconFile(icon);

        _window.WaitForClose(); // Blocks until the window is closed
        return 0;
    }

    /// <summary>
    /// The server's local HTTPS port serves its own certificate, which
    /// Windows certificate validation does not trust, so accept it for
    /// loopback targets. Non-loopback configurations need a browser.
    /// </summary>
    private static bool TrustsLocalCertificates(Uri uri) =>
        uri.IsLoopback;

    private static void BeginConnect()
    {
        // Exchange returns the previous value, so 1 means a connect is already running and this
        // call does nothing.
        if (Interlocked.Exchange(ref _connecting, 1) == 1)
            return;

        _ = Task.Run(async () =>
        {
            try
            {
                // Status lines from the supervisor go to both the log and the shell while the
                // server is started or found.
                var (uri, mode) = await _supervisor!.EnsureRunningAsync(ReportStatus);
                _mode = mode;
                _uiReady = true;

                Log.Write($"Server ready at {uri} ({mode}); navigating");
                if (mode == ServerMode.AppLaunched)
                {
                    // Watching applies only to a server this app launched; a server found already
                    // running is left alone.
                    _supervisor.WatchOwnedServer(Log.Write);
                }

                Send(Pages.Navigate(new Uri(uri, "?shell=desktop")));
            }
            catch (Exception ex)
            {
                Log.Write($"Connect failed: {ex}");
                // ServerStartException messages are shown as written; any other exception gets the
                // "Unexpected error" prefix.
                Send(Pages.Error(ex is ServerStartException
                    ? ex.Message
                    : "Unexpected error: " + ex.Message));
            }
            finally
            {
                // Reset in finally so that after a failure the shell's retry button can start a
                // new attempt.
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
            // Invoke runs the send on the window's thread, because this method is called from the
            // background connect task.
            _window?.Invoke(() => _window.SendWebMessage(message));
        }
        catch (Exception ex)
        {
            Log.Write($"Sending message to the window failed: {ex}");
        }
    }

    private static void OnWebMessage(object? sender, string message)
    {
        if (_uiReady)
            return;

        if (message == "ready" || message == "retry")
            BeginConnect();
    }

    private static bool OnClosing()
    {
        // The question is asked only when this app launched the server and still owns it;
        // otherwise closing proceeds.
        if (_mode != ServerMode.AppLaunched || _supervisor is not { OwnsServer: true })
            return false;

        var choice = _window!.ShowMessage("Ather Admin",
            "Keep the Ather Admin server running in the background?\n\n" +
            "Yes: scheduled events, federation and Core connections keep working.\n" +
            "No: the server stops when this window closes.",
            PhotinoDialogButtons.YesNoCancel,
            PhotinoDialogIcon.Question);

        // Returning true keeps the window open. No stops the owned server before the window
        // closes, and Yes or any other result leaves it running.
        switch (choice)
        {
            case PhotinoDialogResult.Cancel:
                return true; // Cancel closing the window
            case PhotinoDialogResult.No:
                _supervisor.StopOwnedServer();
                return false;
            default:
                return false; // Yes keeps it running
        }
    }

    private static int StopServerFromCommandLine(ServerSupervisor supervisor)
    {
        // Exit code 0 means a previously launched server was stopped; 1 covers every other
        // outcome.
        return supervisor.StopPreviouslyLaunchedServer() ? 0 : 1;
    }
}
