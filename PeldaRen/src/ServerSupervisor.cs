namespace PeldaRen;

using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Finds the server that answers at the address ServerSettings resolves, or starts the one
/// ServerLocator finds and waits until it answers. A server this desktop starts is recorded
/// (ServerProcessRecord), so a later desktop or --stop-server can still stop it.
/// </summary>
public sealed class ServerSupervisor(string stateDirectory) : IDisposable
{
    /// <summary>
    /// A first start creates and migrates the database before the server answers.
    /// </summary>
    private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(120);

    /// <summary>
    /// How long a server gets to shut down after SIGTERM before it is killed.
    /// </summary>
    private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(15);

    private static readonly HttpClient Http = new(new HttpClientHandler
    {
        // A loopback HTTPS server uses its self-signed certificate, which the window accepts too.
        ServerCertificateCustomValidationCallback = (request, _, _, errors) =>
            errors == SslPolicyErrors.None || request.RequestUri!.IsLoopback,
    })
    {
        Timeout = TimeSpan.FromSeconds(2),
    };

    private readonly ServerProcessRecord _record = new(stateDirectory);
    private Process? _process;

    /// <summary>
    /// True while a server this desktop started (or adopted from its record) is running.
    /// </summary>
    public bool OwnsServer => IsRunning(_process);

    public async Task<(Uri, ServerMode)> EnsureRunningAsync(Action<string> status, CancellationToken cancellationToken = default)
    {
        var uri = ServerSettings.ResolveServerUri();
        // A server started by an earlier desktop is ours again while its record matches.
        if (!IsRunning(_process))
        {
            _process?.Dispose();
            _process = _record.TryAdopt();
        }

        status($"Looking for the server at {uri}…");
        if (await AnswersAsync(uri, cancellationToken))
        {
            return (uri, _process is null ? ServerMode.Attached : ServerMode.AppLaunched);
        }

        if (_process is null)
        {
            var path = ServerLocator.Locate() ?? throw new ServerStartException(ServerLocator.NotFoundMessage());
            status("Starting the server…");
            try
            {
                // Without shell execution Start returns a process or throws.
                _process = Process.Start(new ProcessStartInfo(path)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(path)!,
                })!;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new ServerStartException($"The server program {path} couldn't be started: {ex.Message}");
            }
            _record.Write(_process);
        }

        status($"Waiting for the server at {uri}…");
        var deadline = DateTime.UtcNow + StartTimeout;
        while (!await AnswersAsync(uri, cancellationToken))
        {
            if (!IsRunning(_process))
            {
                _record.Delete();
                throw new ServerStartException($"The server stopped before it answered at {uri}.");
            }
            if (DateTime.UtcNow > deadline)
            {
                // The process is left running and recorded: Try again waits for it once more.
                throw new ServerStartException($"The server didn't answer at {uri} within {StartTimeout.TotalSeconds:0} seconds.");
            }
            await Task.Delay(500, cancellationToken);
        }
        return (uri, ServerMode.AppLaunched);
    }

    /// <summary>
    /// Reports through <paramref name="log"/> when the owned server exits, and drops its record.
    /// </summary>
    public void WatchOwnedServer(Action<string> log)
    {
        var process = _process;
        if (process is null)
        {
            return;
        }
        process.EnableRaisingEvents = true;
        process.Exited += (_, _) =>
        {
            log($"Server process {process.Id} exited");
            _record.Delete();
        };
    }

    public void StopOwnedServer()
    {
        if (_process is { } process)
        {
            Stop(process);
        }
    }

    /// <summary>
    /// Stops the server recorded by this or an earlier desktop. False when none is recorded or
    /// the recorded one is no longer running.
    /// </summary>
    public bool StopPreviouslyLaunchedServer()
    {
        using var process = _record.TryAdopt();
        if (process is null)
        {
            Log.Write("No server recorded as started by the desktop is running");
            return false;
        }
        Stop(process);
        return true;
    }

    /// <summary>
    /// Whether anything answers HTTP at <paramref name="uri"/>; any status code counts.
    /// </summary>
    public static async Task<bool> AnswersAsync(Uri uri, CancellationToken cancellationToken)
    {
        try
        {
            using var response = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            return true;
        }
        catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            return false;
        }
    }

    private void Stop(Process process)
    {
        Log.Write($"Stopping server process {process.Id}");
        ProcessSignals.RequestStop(process);
        if (!process.WaitForExit(StopTimeout))
        {
            Log.Write($"Server process {process.Id} didn't stop within {StopTimeout.TotalSeconds:0} seconds; killing it");
            ProcessSignals.Kill(process);
            process.WaitForExit(StopTimeout);
        }
        _record.Delete();
    }

    private static bool IsRunning(Process? process)
    {
        try
        {
            return process is { HasExited: false };
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        // The server itself keeps running; only the handle is released.
        _process?.Dispose();
    }
}
