using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Versioning;
using PeldaRen;

namespace ValbeLia.Tests;

// The desktop's command paths, run as a user runs them: the PeldaRen program in its own process.
// The program's own variables point it at this test's folders: XDG_DATA_HOME holds its state
// folder, the data-folder variable a settings file whose address nothing answers, the server-path
// variable the program it starts as the server.
public class DesktopTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("desktop-").FullName;

    public DesktopTests()
    {
        var data = Directory.CreateDirectory(Path.Combine(_root, "data")).FullName;
        File.WriteAllText(Path.Combine(data, "appsettings.json"), $$"""{ "Urls": "http://127.0.0.1:{{FreePort()}}" }""");
        Environment.SetEnvironmentVariable(ServerSettings.DataDirectoryOverrideVariable, data);
        Environment.SetEnvironmentVariable(ServerLocator.ServerPathOverrideVariable, Path.Combine(_root, "missing"));
    }

    // The state folder the program makes under XDG_DATA_HOME.
    private string StateDirectory => Path.Combine(_root, "garretor");

    [Fact]
    public void StopServerWithNoServerRecordedExitsOne()
    {
        Assert.Equal(1, RunDesktop("--stop-server").exitCode);
    }

    // The supervisor starts the server program and records it, as the window's connect does; the
    // test stops waiting for it to answer. --stop-server then stops that process. The server
    // doesn't run yet, so its place is taken by sleep (started with no arguments, hence the
    // two-line script).
    [Fact, UnsupportedOSPlatform("windows")]
    public async Task StopServerStopsTheServerTheSupervisorStarted()
    {
        var server = Path.Combine(_root, "server");
        File.WriteAllText(server, "#!/bin/sh\nexec sleep 300\n");
        File.SetUnixFileMode(server, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable(ServerLocator.ServerPathOverrideVariable, server);
        using var supervisor = new ServerSupervisor(StateDirectory);
        using var waiting = new CancellationTokenSource();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => supervisor.EnsureRunningAsync(
            status => { if (status.StartsWith("Waiting")) waiting.Cancel(); }, waiting.Token));
        Assert.True(supervisor.OwnsServer);

        Assert.Equal(0, RunDesktop("--stop-server").exitCode);
        Assert.False(supervisor.OwnsServer);
    }

    // No systemd unit (or Windows service) of the server is installed where the tests run.
    [Fact]
    public void LauncherSaysWhenNoServiceIsInstalled()
    {
        var (exitCode, output) = RunDesktop("--launcher");
        Assert.Equal(1, exitCode);
        Assert.StartsWith("No Quamenia Admin service is installed", output);
    }

    [Fact]
    public async Task ConnectFailsWithWhereItLookedWhenNoServerIsFound()
    {
        using var supervisor = new ServerSupervisor(StateDirectory);
        var error = await Assert.ThrowsAsync<ServerStartException>(() => supervisor.EnsureRunningAsync(_ => { }));
        Assert.Equal(ServerLocator.NotFoundMessage(), error.Message);
    }

    [Fact]
    public async Task ConnectFailsAndForgetsAServerThatExitsBeforeAnswering()
    {
        Environment.SetEnvironmentVariable(ServerLocator.ServerPathOverrideVariable, "/usr/bin/false");
        using var supervisor = new ServerSupervisor(StateDirectory);
        var error = await Assert.ThrowsAsync<ServerStartException>(() => supervisor.EnsureRunningAsync(_ => { }));
        Assert.StartsWith("The server stopped before it answered", error.Message);
        Assert.False(supervisor.StopPreviouslyLaunchedServer());
    }

    private (int exitCode, string output) RunDesktop(string argument)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "PeldaRen.dll"), argument },
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["XDG_DATA_HOME"] = _root },
        };
        using var process = Process.Start(start)!;
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(60_000));
        return (process.ExitCode, output);
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Dispose()
    {
        Directory.Delete(_root, recursive: true);
    }
}
