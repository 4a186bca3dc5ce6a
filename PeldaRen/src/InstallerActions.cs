namespace PeldaRen;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using Microsoft.Win32;

/// <summary>
/// Handles the machine installer's actions (--install / --uninstall). The
/// installer ships the desktop app and the Quamenia Admin server; it can run the
/// server as a service and opens the firewall for it. The same executable
/// serves the desktop and this installer helper, chosen by arguments.
/// </summary>
[SupportedOSPlatform("windows")]
public static class InstallerActions
{
    public const string ServiceName = "QuameniaAdmin";
    private const string ServiceDisplayName = "Quamenia Admin";
    private const string ServiceDescription = "Quamenia Admin management server: web UI, scheduling, licensing and Quamenia Core coordination.";
    private const string FirewallRuleName = "Quamenia Admin";

    /// <summary>
    /// Shared by the service and its per-user desktops, under
    /// %ProgramData%\ather-admin, the machine folder ServerSettings reads.
    /// </summary>
    public static string MachineDataDirectory =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ather-admin");

    /// <returns>true when an installer action was requested (the desktop should exit without starting).</returns>
    public static bool TryHandle(string[] args, out int exitCode)
    {
        exitCode = 0;
        // Neither flag means a normal desktop start.
        if (!args.Contains("--install") && !args.Contains("--uninstall"))
        {
            return false;
        }

        // The installer log lives in the machine data directory, so that directory must exist
        // before Log.Initialize.
        Directory.CreateDirectory(MachineDataDirectory);
        Log.Initialize(MachineDataDirectory, "installer.log");
        Log.Write("Installer action: " + string.Join(" ", args));

        try
        {
            // When both flags are given, --install wins.
            exitCode = args.Contains("--install")
                ? Install(IsServiceRequested(args))
                : Uninstall(IsUpgrade(args));
        }
        catch (Exception ex)
        {
            Log.Write($"Installer action failed: {ex}");
            // Every failure is logged and still reported as exit code 0.
            exitCode = 0;
        }

        Log.Write($"Installer action finished with exit code {exitCode}");
        return true;
    }

    /// <summary>
    /// Only "--service=1" (after trimming) asks for the service. "--service=0", "--service=" or no
    /// flag mean no service.
    /// </summary>
    private static bool IsServiceRequested(string[] args) =>
        args.Any(a => a.StartsWith("--service=", StringComparison.Ordinal)
            && a["--service=".Length..].Trim() == "1");

    /// <summary>
    /// Any non-blank value after "--upgrading=" counts as an upgrade.
    /// </summary>
    private static bool IsUpgrade(string[] args) =>
        args.Any(a => a.StartsWith("--upgrading=", StringComparison.Ordinal)
            && a["--upgrading=".Length..].Trim().Length > 0);

    /// <summary>
    /// The server is one directory above this executable. For example, C:\App\Desktop\ gives
    /// C:\App\QuameniaAdmin.exe.
    /// </summary>
    private static string ServerExecutablePath() =>
        Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "QuameniaAdmin.exe"));

    private static int Install(bool asService)
    {
        var serverPath = ServerExecutablePath();
        Log.Write($"Server executable: {serverPath} (exists: {File.Exists(serverPath)})");

        // The firewall rule is set up whether or not a service is requested.
        AddFirewallRule(serverPath);

        // Choosing no service removes a service that already exists.
        if (!asService)
        {
            if (ServiceExists())
            {
                Log.Write("Service not requested; removing the existing service");
                RemoveService();
            }
            return 0;
        }

        PrepareMachineDataDirectory();

        if (ServiceExists())
        {
            Run("sc.exe", "stop QuameniaAdmin");
            // Reconfiguring a service that is still STOP_PENDING races, so wait here as in
            // RemoveService.
            WaitForServiceState("STOPPED", TimeSpan.FromSeconds(30));
            // The reinstall path must really launch the reinstalled binary,
            // and the data directory variable has to be set too — not only on
            // the create path.
            Run("sc.exe", $"config {ServiceName} binPath= \"\\\"{serverPath}\\\"\" start= delayed-auto DisplayName= \"{ServiceDisplayName}\"");
        }
        else
        {
            // The escaped inner quotes keep a path with spaces as one binPath. sc.exe needs the
            // space after "binPath=" and "start=".
            if (Run("sc.exe", $"create {ServiceName} binPath= \"\\\"{serverPath}\\\"\" start= delayed-auto DisplayName= \"{ServiceDisplayName}\"") != 0)
            {
                Log.Write("Service creation failed");
                return 0;
            }
        }

        Run("sc.exe", "description QuameniaAdmin \"Quamenia Admin management server: web UI, scheduling, licensing and Quamenia Core coordination.\"");
        // Restart after 5 s, then 10 s, then 60 s for later failures. The failure count resets
        // after 86400 s (one day).
        Run("sc.exe", "failure QuameniaAdmin reset= 86400 actions= restart/5000/restart/10000/restart/60000");
        // Set before start, because a service process gets its Environment value only when it is
        // launched.
        SetServiceEnvironment();
        Run("sc.exe", "start QuameniaAdmin");
        return 0;
    }

    private static int Uninstall(bool upgrading)
    {
        if (upgrading)
        {
            // An upgrade reinstalls immediately; removing the service here
            // would race the reinstall's add (ghost entry left stopped).
            Log.Write("Uninstall is part of an upgrade; leaving the service and firewall rule in place");
            return 0;
        }

        if (ServiceExists())
        {
            RemoveService();
        }
        // The firewall rule is removed even when no service existed.
        Run("netsh.exe", $"advfirewall firewall delete rule name=\"{FirewallRuleName}\"");
        return 0;
    }

    private static void AddFirewallRule(string serverPath)
    {
        // netsh allows several rules with one name, so the old rule is deleted first to stop
        // repeated installs from stacking duplicates.
        Run("netsh.exe", $"advfirewall firewall delete rule name=\"{FirewallRuleName}\"");
        Run("netsh.exe", $"advfirewall firewall add rule name=\"{FirewallRuleName}\" dir=in action=allow program=\"{serverPath}\" enable=yes profile=domain,private description=\"Allows Quamenia Cores, web panels and peer Quamenia Admins to reach Quamenia Admin.\"");
    }

    private static void RemoveService()
    {
        Run("sc.exe", "stop QuameniaAdmin");
        WaitForServiceState("STOPPED", TimeSpan.FromSeconds(30));
        Run("sc.exe", "delete QuameniaAdmin");
    }

    /// <summary>
    /// sc query exits non-zero when the service isn't installed.
    /// </summary>
    private static bool ServiceExists() => Run("sc.exe", "query QuameniaAdmin") == 0;

    /// <summary>
    /// sc stop returns before the process is gone, and sc delete keeps a
    /// STOP_PENDING service until then; an immediate add or config then races
    /// and leaves the service stopped. So wait until it is really stopped.
    /// </summary>
    private static void WaitForServiceState(string state, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (DateTime.UtcNow < deadline)
        {
            // A failing query, such as for a service already deleted, also ends the wait.
            if (Run("sc.exe", "query QuameniaAdmin", out var output, log: false) != 0
                || output.Contains(state, StringComparison.Ordinal))
            {
                return;
            }
            Thread.Sleep(500);
        }
        // A timeout is only logged, and the caller goes on with its next sc command.
        Log.Write("Timed out waiting for the service to reach " + state);
    }

    /// <summary>
    /// The data directory is shared with the installing user's desktop, so it
    /// gets explicit rights.
    /// </summary>
    private static void PrepareMachineDataDirectory()
    {
        Directory.CreateDirectory(MachineDataDirectory);
        // SYSTEM and Administrators full control; local users read and execute.
        Run("icacls.exe", $"\"{MachineDataDirectory}\" /inheritance:r /grant:r *S-1-5-18:(OI)(CI)F *S-1-5-32-544:(OI)(CI)F *S-1-5-32-545:(OI)(CI)RX");
    }

    /// <summary>
    /// Registry MultiString form: each entry on its own is VAR=value.
    /// </summary>
    private static void SetServiceEnvironment()
    {
        // Under the service's own key, so this finds nothing when the service doesn't exist.
        using var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\QuameniaAdmin", writable: true);
        if (key is null)
        {
            Log.Write("Service registry key not found; data directory variable not set");
            return;
        }
        // Replaces the whole Environment value, so any other variables stored there are dropped.
        key.SetValue("Environment", new[] { ServerSettings.DataDirectoryOverrideVariable + "=" + MachineDataDirectory }, RegistryValueKind.MultiString);
        Log.Write("Service data directory set to " + MachineDataDirectory);
    }

    private static int Run(string fileName, string arguments) => Run(fileName, arguments, out _, log: true);

    private static int Run(string fileName, string arguments, out string output, bool log)
    {
        output = string.Empty;
        try
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Process.Start can return null when no new process is started. That is reported as
            // -1.
            using var process = Process.Start(startInfo);
            if (process is null)
            {
                return -1;
            }
            // Both streams drain concurrently, so a full stderr pipe can't stall the child while
            // stdout is being read.
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEndAsync();
            // A tool still running after 120 s is killed and reported as -1, the same as one that
            // couldn't start.
            if (!process.WaitForExit(120_000))
            {
                process.Kill();
                return -1;
            }
            // The exit happens before the async drains finish; without this
            // wait the output (e.g. an icacls failure reason) is empty.
            output = (stdout.Result + stderr.Result).Trim();
            if (log)
            {
                Log.Write($"{fileName} {arguments} -> {process.ExitCode} {output}");
            }
            return process.ExitCode;
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            Log.Write(fileName + " could not be run: " + ex.Message);
            return -1;
        }
    }
}
