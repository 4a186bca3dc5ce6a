/*
 * Controls a server that runs as an operating-system service, using a systemd unit on Linux and an
 * installed service on Windows, behind the common IServerBackend interface. The Linux backend runs
 * systemctl and journalctl as child processes. The Windows backend calls the Service Control
 * Manager through advapi32, or falls back to an elevated cmd.exe running net start/stop when the
 * service can only be opened for querying. Start, Stop and Restart either return without waiting
 * for the result or only send a request. The caller's periodic Tick reads the current service
 * state and maps it to a BackendStatus. Errors from background commands are stored in fields
 * guarded by a lock and shown by later Ticks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace PeldaRen.Launcher;

/// <summary>
/// A systemd unit. Its output goes to the journal, which ShowLogs follows.
/// </summary>
public sealed class SystemdServiceBackend : IServerBackend, IDisposable
{
    /// <summary>
    /// Always ends with ".service", because the constructor appends the suffix when it is missing.
    /// </summary>
    private readonly string _unit;
    private readonly object _gate = new();
    /// <summary>
    /// Tasks for systemctl commands that are still running, kept so Shutdown can wait for them.
    /// Guarded by _gate.
    /// </summary>
    private readonly List<Task> _commands = [];
    /// <summary>
    /// Last parsed systemctl show output. Tick refreshes it at most once per second and reuses it
    /// in between.
    /// </summary>
    private Dictionary<string, string> _properties = [];
    /// <summary>
    /// MinValue makes the first Tick query at once. Control moves it to the current time to force
    /// an early refresh.
    /// </summary>
    private DateTime _nextQuery = DateTime.MinValue;
    /// <summary>
    /// A control failure that Tick keeps returning until _failureShownUntil, even if the unit state
    /// has changed.
    /// </summary>
    private BackendStatus? _lastFailure;
    private DateTime _failureShownUntil;
    /// <summary>
    /// Written by the background command task under _gate and consumed by Tick. An empty string
    /// means no pending error.
    /// </summary>
    private string _controlError = string.Empty;

    /// <summary>
    /// For example, "peldaren" becomes "peldaren.service" and "peldaren.service" stays as is. The
    /// check is ordinal, so "X.SERVICE" would still get the suffix.
    /// </summary>
    private SystemdServiceBackend(string unit) =>
        _unit = unit.EndsWith(".service", StringComparison.Ordinal) ? unit : unit + ".service";

    public LauncherMode Mode => LauncherMode.Service;
    public bool CanControl => true;

    /// <summary>
    /// Returns null unless systemctl reports LoadState exactly "loaded". If systemctl cannot be
    /// started, Run yields empty output, so the key is absent and the result is null too.
    /// </summary>
    public static SystemdServiceBackend? TryCreate(string unit)
    {
        var backend = new SystemdServiceBackend(unit);
        return backend.QueryProperties().TryGetValue("LoadState", out var load) && load == "loaded"
            ? backend
            : null;
    }

    public void Start() => Control("start");
    public void Stop() => Control("stop");
    public void Restart() => Control("restart");

    /// <summary>
    /// Copies the list under the lock so Control can keep adding while this waits. The wait covers
    /// all tasks together and is capped at 5 seconds in total.
    /// </summary>
    public void Shutdown()
    {
        Task[] commands;
        lock (_gate) commands = [.. _commands];
        Task.WaitAll(commands, TimeSpan.FromSeconds(5));
    }

    public BackendStatus Tick(bool serverUp, Uri serverUri)
    {
        var now = DateTime.UtcNow;
        // Throttles systemctl show to one call per second, however often Tick runs.
        if (now >= _nextQuery)
        {
            _properties = QueryProperties();
            _nextQuery = now + TimeSpan.FromSeconds(1);
        }
        // Moves a fresh control error into _lastFailure for 10 seconds and clears it, so each
        // error is picked up once.
        lock (_gate)
            if (_controlError.Length > 0)
            {
                _lastFailure = new BackendStatus(ServerState.Failed, _controlError);
                _failureShownUntil = now + TimeSpan.FromSeconds(10);
                _controlError = string.Empty;
            }
        // While the failure window lasts, it hides the unit state. Afterwards the normal
        // interpretation takes over.
        if (_lastFailure is { } failure && now < _failureShownUntil)
        {
            return failure;
        }
        _lastFailure = null;
        return Interpret(_properties, serverUp);
    }

    /// <summary>
    /// A unit in SubState auto-restart is waiting for systemd to start it again, so it
    /// reads as restarting whatever its ActiveState is.
    /// </summary>
    public static BackendStatus Interpret(
        IReadOnlyDictionary<string, string> properties, bool serverUp)
    {
        // Missing keys read as empty, so an empty dictionary falls through to the default case and
        // reads as Stopped.
        var active = properties.GetValueOrDefault("ActiveState", string.Empty);
        var sub = properties.GetValueOrDefault("SubState", string.Empty);
        if (sub == "auto-restart")
        {
            return new BackendStatus(ServerState.Restarting, "");
        }
        switch (active)
        {
            case "active":
                // The unit is up but the server has not answered yet, so it still counts as
                // Starting.
                return new BackendStatus(serverUp ? ServerState.Running : ServerState.Starting, "");
            case "activating":
            case "reloading":
                return new BackendStatus(ServerState.Starting, "");
            case "deactivating":
                // Reported as Stopped with the detail "stopping", not as a separate state.
                return new BackendStatus(ServerState.Stopped, "stopping");
            case "failed":
            {
                var result = properties.GetValueOrDefault("Result", string.Empty);
                // For example, Result=exit-code with ExecMainStatus=3 gives "exited with code 3",
                // and a missing status gives "?". Other results, such as "signal", are passed on
                // as they are.
                if (result == "exit-code")
                {
                    result = "exited with code " + properties.GetValueOrDefault("ExecMainStatus", "?");
                }
                return new BackendStatus(ServerState.Failed, result);
            }
            default:
                return new BackendStatus(ServerState.Stopped, "");
        }
    }

    /// <summary>
    /// The key is the text before the first '=' and the value is everything after it, with a
    /// trailing '\r' removed. So "A=b=c" maps A to "b=c". Lines with no '=' or a leading '=' are
    /// skipped, and a repeated key keeps its last value.
    /// </summary>
    public static Dictionary<string, string> ParseProperties(string output)
    {
        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var line in output.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = line.IndexOf('=');
            if (separator > 0)
            {
                values[line[..separator]] = line[(separator + 1)..].TrimEnd('\r');
            }
        }
        return values;
    }

    public void ShowLogs()
    {
        var command = $"journalctl -u {_unit} -f -n 500";
        // Tries terminal emulators in turn. Each later one in the sh || chain runs only if the one
        // before it failed to start or exited non-zero.
        Shell.Run("sh", "-c",
            $"x-terminal-emulator -e {command} || gnome-terminal -- {command} || " +
            $"konsole -e {command} || xfce4-terminal -x {command} || xterm -e {command}");
    }

    /// <summary>
    /// The exit code is ignored here. A failed query contributes only whatever key=value lines
    /// appear in its combined output.
    /// </summary>
    private Dictionary<string, string> QueryProperties() => ParseProperties(
        Run("systemctl", "show", _unit,
            "-p", "LoadState", "-p", "ActiveState", "-p", "SubState",
            "-p", "Result", "-p", "ExecMainStatus").output);

    private void Control(string verb)
    {
        // Makes the next Tick re-read the unit state immediately instead of waiting for the
        // throttle.
        _nextQuery = DateTime.UtcNow;
        // Runs systemctl on the thread pool so the caller is not blocked for up to Run's
        // 120-second limit.
        var task = Task.Run(() =>
        {
            var (code, output) = Run("systemctl", verb, _unit);
            if (code != 0)
            {
                // The combined stdout and stderr becomes the message. If that is empty, a generic
                // message naming the verb is used instead.
                var message = output.Trim();
                lock (_gate)
                    _controlError = message.Length == 0
                        ? $"systemctl {verb} failed"
                        : message;
            }
            // Forces another immediate query once the command has finished, so the next Tick sees
            // the resulting state.
            _nextQuery = DateTime.UtcNow;
        });
        lock (_gate)
        {
            // Prunes finished tasks so the list holds only commands that are still running.
            _commands.RemoveAll(static t => t.IsCompleted);
            _commands.Add(task);
        }
    }

    /// <summary>
    /// Returns (-1, message) when the program cannot be started or runs past the timeout. Otherwise
    /// it returns the exit code and stdout followed by stderr.
    /// </summary>
    private static (int code, string output) Run(string fileName, params string[] arguments)
    {
        try
        {
            var start = new ProcessStartInfo(fileName)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using var process = Process.Start(start);
            if (process is null) return (-1, string.Empty);
            // Both streams are drained asynchronously before waiting, so a full pipe cannot stall
            // the child while WaitForExit blocks.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            // After 120 seconds the process is killed and reported as "timed out".
            if (!process.WaitForExit(120_000))
            {
                process.Kill();
                return (-1, "timed out");
            }
            return (process.ExitCode, output.Result + error.Result);
        }
        catch (Win32Exception ex)
        {
            return (-1, ex.Message);
        }
    }

    public void Dispose()
    {
    }
}

/// <summary>
/// An installed Windows service. Direct control when the service can be opened with start
/// and stop rights, UAC elevation per command otherwise.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsServiceBackend : IServerBackend, IDisposable
{
    /// <summary>
    /// Access rights and control codes passed to the advapi32 calls below.
    /// </summary>
    private const uint ScManagerConnect = 0x0001;
    private const uint ServiceQueryStatus = 0x0004;
    private const uint ServiceStart = 0x0010;
    private const uint ServiceStop = 0x0020;
    private const uint ServiceControlStop = 0x00000001;
    private const int ErrorAccessDenied = 5;
    private const int ErrorServiceAlreadyRunning = 1056;
    private const int ErrorServiceNotActive = 1062;
    private const int ErrorCancelled = 1223;

    /// <summary>
    /// Service state values compared against CurrentState in Tick.
    /// </summary>
    private const uint StateStopped = 1;
    private const uint StateStartPending = 2;
    private const uint StateStopPending = 3;
    private const uint StateRunning = 4;
    private const uint StateContinuePending = 5;
    private const uint StatePausePending = 6;
    private const uint StatePaused = 7;

    private readonly IntPtr _manager;
    private readonly IntPtr _service;
    /// <summary>
    /// False when opening with start and stop rights was refused. Every command then goes through
    /// RunElevated.
    /// </summary>
    private readonly bool _directControl;
    /// <summary>
    /// Guards _lastError, which RunElevated tasks write from the thread pool while Tick reads it.
    /// </summary>
    private readonly object _gate = new();
    private string _lastError = string.Empty;
    /// <summary>
    /// A direct Restart only sends a stop. This flag tells Tick to send the start once the service
    /// reports stopped, within 60 seconds.
    /// </summary>
    private bool _restartPending;
    private DateTime _restartDeadline;

    private WindowsServiceBackend(
        string name, IntPtr manager, IntPtr service, bool directControl)
    {
        ServiceName = name;
        _manager = manager;
        _service = service;
        _directControl = directControl;
    }

    public string ServiceName { get; }
    public LauncherMode Mode => LauncherMode.Service;
    public bool CanControl => true;

    /// <summary>
    /// Tries the names in order and the first one that opens wins. On access denied it retries with
    /// query rights only and marks control as indirect. Any other failure moves on to the next
    /// name. The manager handle passes to the backend, or is closed when no name opens.
    /// </summary>
    public static WindowsServiceBackend? TryCreate(IEnumerable<string> names)
    {
        var manager = OpenSCManager(null, null, ScManagerConnect);
        if (manager == IntPtr.Zero) return null;
        foreach (var name in names)
        {
            var service = OpenService(manager, name, ServiceQueryStatus | ServiceStart | ServiceStop);
            var direct = true;
            if (service == IntPtr.Zero && Marshal.GetLastWin32Error() == ErrorAccessDenied)
            {
                direct = false;
                service = OpenService(manager, name, ServiceQueryStatus);
            }
            if (service != IntPtr.Zero)
            {
                return new WindowsServiceBackend(name, manager, service, direct);
            }
        }
        CloseServiceHandle(manager);
        return null;
    }

    public void Start()
    {
        // An explicit Start or Stop cancels any restart that Tick was waiting to finish.
        _restartPending = false;
        if (!_directControl)
        {
            // The outcome arrives later through SetError, after the UAC prompt and the command
            // have run.
            RunElevated($"/c net start \"{ServiceName}\"");
            return;
        }
        if (!StartService(_service, 0, IntPtr.Zero))
        {
            var error = Marshal.GetLastWin32Error();
            // Starting a service that is already running is not treated as an error.
            if (error != ErrorServiceAlreadyRunning)
            {
                SetError($"could not start the service ({error})");
            }
        }
    }

    public void Stop()
    {
        _restartPending = false;
        if (!_directControl)
        {
            RunElevated($"/c net stop \"{ServiceName}\"");
            return;
        }
        if (!ControlService(_service, ServiceControlStop, out _))
        {
            var error = Marshal.GetLastWin32Error();
            if (error != ErrorServiceNotActive)
            {
                SetError($"could not stop the service ({error})");
            }
        }
    }

    public void Restart()
    {
        if (!_directControl)
        {
            // The single & runs net start even if net stop fails, and both run under one UAC
            // prompt.
            RunElevated($"/c net stop \"{ServiceName}\" & net start \"{ServiceName}\"");
            return;
        }
        // A service that is already stopped also counts, so Tick can go straight to the start
        // step.
        if (ControlService(_service, ServiceControlStop, out _)
            || Marshal.GetLastWin32Error() == ErrorServiceNotActive)
        {
            _restartPending = true;
            _restartDeadline = DateTime.UtcNow + TimeSpan.FromSeconds(60);
            return;
        }
        SetError($"could not stop the service ({Marshal.GetLastWin32Error()})");
    }

    public void Shutdown()
    {
        // The SCM owns the service; there is nothing to detach.
    }

    public BackendStatus Tick(bool serverUp, Uri serverUri)
    {
        // Level 0 fills a SERVICE_STATUS_PROCESS, which ServiceStatusProcess mirrors. The passed
        // size must match that layout.
        if (!QueryServiceStatusEx(_service, 0, out var status,
            Marshal.SizeOf<ServiceStatusProcess>(), out _))
        {
            return new BackendStatus(ServerState.Failed,
                $"could not query the service ({Marshal.GetLastWin32Error()})");
        }

        // Second half of a direct restart: once the service is stopped, start it and report
        // Restarting for this tick.
        if (_restartPending && status.CurrentState == StateStopped)
        {
            _restartPending = false;
            if (!StartService(_service, 0, IntPtr.Zero))
            {
                var error = Marshal.GetLastWin32Error();
                if (error != ErrorServiceAlreadyRunning)
                {
                    SetError($"could not start the service ({error})");
                }
            }
            return new BackendStatus(ServerState.Restarting, "");
        }
        // After 60 seconds without reaching the stopped state, the pending start is dropped and
        // the real state is reported.
        if (_restartPending && DateTime.UtcNow > _restartDeadline)
        {
            _restartPending = false;
        }

        switch (status.CurrentState)
        {
            case StateRunning:
                // A running service clears any stored error, so an earlier command failure stops
                // showing once it is up.
                SetError(string.Empty);
                // The stop request may not have taken effect yet, so a running service can still
                // be mid-restart.
                if (_restartPending)
                {
                    return new BackendStatus(ServerState.Restarting, "");
                }
                return new BackendStatus(serverUp ? ServerState.Running : ServerState.Starting, "");
            case StateStartPending:
            case StateContinuePending:
                return new BackendStatus(_restartPending ? ServerState.Restarting : ServerState.Starting, "");
            case StateStopPending:
            case StatePausePending:
            case StatePaused:
                // Paused and pause-pending states are also shown as Stopped with the detail
                // "stopping".
                return new BackendStatus(_restartPending ? ServerState.Restarting : ServerState.Stopped, "stopping");
            // Covers StateStopped and any value not listed above. A stored error wins, then a
            // non-zero Win32ExitCode, and otherwise it reads as plain Stopped.
            default:
                var failure = GetError();
                if (failure.Length > 0)
                {
                    return new BackendStatus(ServerState.Failed, failure);
                }
                if (status.Win32ExitCode != 0)
                {
                    return new BackendStatus(ServerState.Failed,
                        $"the service stopped with error {status.Win32ExitCode}");
                }
                return new BackendStatus(ServerState.Stopped, "");
        }
    }

    /// <summary>
    /// Open Event Viewer on the ApplicationLogs log when it exists, on Application otherwise.
    /// </summary>
    public void ShowLogs()
    {
        const string root = @"SYSTEM\CurrentControlSet\Services\EventLog\ApplicationLogs";
        // The existence of this registry key decides which log Event Viewer opens.
        using var key = Registry.LocalMachine.OpenSubKey(root);
        Shell.Run("eventvwr.exe", key is null ? "/c:Application" : "/c:ApplicationLogs");
    }

    /// <summary>
    /// The runas verb with shell execute raises a UAC prompt. It runs on the thread pool and waits
    /// up to 120 seconds. A non-zero exit code is reported only if the process has exited by then.
    /// </summary>
    private void RunElevated(string arguments)
    {
        Task.Run(() =>
        {
            try
            {
                var start = new ProcessStartInfo("cmd.exe", arguments)
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                using var process = Process.Start(start);
                process?.WaitForExit(120_000);
                if (process is { HasExited: true, ExitCode: not 0 })
                {
                    SetError($"the service command failed with exit code {process.ExitCode}");
                }
            }
            catch (Win32Exception ex)
            {
                // ErrorCancelled is the code for a declined permission prompt. Any other launch
                // failure reports its native code.
                SetError(ex.NativeErrorCode == ErrorCancelled
                    ? "cancelled at the Windows permission prompt"
                    : $"could not run the service command ({ex.NativeErrorCode})");
            }
        });
    }

    private void SetError(string message)
    {
        lock (_gate) _lastError = message;
    }

    private string GetError()
    {
        lock (_gate) return _lastError;
    }

    public void Dispose()
    {
        // The service handle is closed before the manager handle it was opened from.
        CloseServiceHandle(_service);
        CloseServiceHandle(_manager);
    }

    [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", SetLastError = true,
        CharSet = CharSet.Unicode)]
    private static extern IntPtr OpenSCManager(
        string? machineName, string? databaseName, uint access);

    [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", SetLastError = true,
        CharSet = CharSet.Unicode)]
    private static extern IntPtr OpenService(IntPtr manager, string serviceName, uint access);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool QueryServiceStatusEx(
        IntPtr service, int infoLevel, out ServiceStatusProcess status, int size, out int needed);

    [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "StartServiceW")]
    private static extern bool StartService(IntPtr service, int argumentCount, IntPtr arguments);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool ControlService(
        IntPtr service, uint control, out ServiceStatus status);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool CloseServiceHandle(IntPtr handle);

    [StructLayout(LayoutKind.Sequential)]
    private struct ServiceStatus
    {
        public uint ServiceType;
        public uint CurrentState;
        public uint ControlsAccepted;
        public uint Win32ExitCode;
        public uint ServiceSpecificExitCode;
        public uint CheckPoint;
        public uint WaitHint;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct ServiceStatusProcess
    {
        public uint ServiceType;
        public uint CurrentState;
        public uint ControlsAccepted;
        public uint Win32ExitCode;
        public uint ServiceSpecificExitCode;
        public uint CheckPoint;
        public uint WaitHint;
        public uint ProcessId;
        public uint ServiceFlags;
    }
}
