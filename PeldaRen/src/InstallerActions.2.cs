using System.Diagnostics;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace PeldaRen;

/// <summary>
/// Installation work requested by the native installer through
/// non-interactive actions. Only acts when the flags are present, so
/// normal launches are unaffected.
/// </summary>
[SupportedOSPlatform("windows")]
public static class InstallerActions
{
    public const string ServiceName = "AtherAdmin";
    private const string ServiceDisplayName = "Ather Admin";
    private const string ServiceDescription =
        "Ather Admin management server: web UI, scheduling, licensing and Ather Core coordination.";
    private const string FirewallRuleName = "Ather Admin";

    /// <summary>
    /// Machine data directory written by the installer.
    /// </summary>
    public static string MachineDataDirectory =>
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "ather-admin");

    /// <summary>
    /// Handles --install/--uninstall. Returns true when an installer action
    /// ran and the application should exit with <paramref name="exitCode"/>.
    /// </summary>
    public static bool TryHandle(string[] args, out int exitCode)
    {
        exitCode = 0;
        // Only the presence of the bare flags triggers installer mode; a normal launch returns
        // false without creating the machine directory or starting the installer log.
        if (!args.Contains("--install") && !args.Contains("--uninstall"))
            return false;

        // The log directory must exist before the log is initialised, because the log swallows IO
        // errors and would otherwise record nothing.
        Directory.CreateDirectory(MachineDataDirectory);
        Log.Initialize(MachineDataDirectory, "installer.log");
        Log.Write("Installer action: " + string.Join(" ", args));
        try
        {
            // When both flags are given, --install wins and uninstall never runs.
            exitCode = args.Contains("--install") ? Install(IsServiceRequested(args)) : Uninstall(IsUpgrade(args));
        }
        catch (Exception ex)
        {
            // Installers should not fail the whole setup over this.
            Log.Write($"Installer action failed: {ex}");
            // Any failure still reports success, so the setup continues and the cause is only
            // visible in installer.log.
            exitCode = 0;
        }
        Log.Write($"Installer action finished with exit code {exitCode}");
        return true;
    }

    /// <summary>
    /// Only the exact value 1 after trimming requests the service; "--service=true" or
    /// "--service=0" both mean no service.
    /// </summary>
    private static bool IsServiceRequested(string[] args) =>
        args.Any(a => a.StartsWith("--service=", StringComparison.Ordinal)
            && a["--service=".Length..].Trim() == "1");

    /// <summary>
    /// Any non-blank value counts as an upgrade, including "0" or "false".
    /// </summary>
    private static bool IsUpgrade(string[] args) =>
        args.Any(a => a.StartsWith("--upgrading=", StringComparison.Ordinal)
            && a["--upgrading=".Length..].Trim().Length > 0);

    /// <summary>
    /// The installed server host, one directory above this desktop
    /// executable.
    /// </summary>
    private static string ServerExecutablePath() =>
        Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "AtherAdmin.exe"));

    private static int Install(bool asService)
    {
        var serverPath = ServerExecutablePath();
        Log.Write($"Server executable: {serverPath} (exists: {File.Exists(serverPath)})");

        // Add the firewall rule either way and drop the service when it is
        // not wanted.
        AddFirewallRule(serverPath);
        // Choosing no service also removes a service left by an earlier install, so the firewall
        // rule ends up as the only trace.
        if (!asService)
        {
            if (ServiceExists())
            {
                Log.Write("Service not requested; removing the existing service");
                RemoveService();
            }

            return 0;
        }

        // The ACLs are applied before the service starts so its first writes land in a directory
        // with the intended permissions.
        PrepareMachineDataDirectory();

        // An existing service is stopped and reconfigured rather than deleted, so a reinstall does
        // not need a reboot when the old service is marked for deletion.
        if (ServiceExists())
        {
            Run("sc.exe", $"stop {ServiceName}");
            WaitForServiceState("STOPPED", TimeSpan.FromSeconds(30));
            // The executable path is wrapped in escaped quotes inside binPath so sc.exe stores a
            // quoted path and a path with spaces is not split.
            Run("sc.exe", $"config {ServiceName} binPath= \"\\\"{serverPath}\\\"\" start= delayed-auto DisplayName= \"{ServiceDisplayName}\"");
        }
        else if (Run("sc.exe", $"create {ServiceName} binPath= \"\\\"{serverPath}\\\"\" start= delayed-auto DisplayName= \"{ServiceDisplayName}\"") != 0)
        {
            Log.Write("Service creation failed");
            // Creation failure still returns 0; the remaining sc.exe calls would fail against a
            // missing service, so they are skipped.
            return 0;
        }

        Run("sc.exe", $"description {ServiceName} \"{ServiceDescription}\"");
        // The failure counter resets after 86400 seconds (one day); restarts happen after 5, 10
        // and then 60 seconds, with the last action repeating.
        Run("sc.exe", $"failure {ServiceName} reset= 86400 actions= restart/5000/restart/10000/restart/60000");
        // The registry key only exists after create or config, so this must follow them and
        // precede start for the variable to reach the first run.
        SetServiceEnvironment();
        Run("sc.exe", $"start {ServiceName}");
        return 0;
    }

    private static int Uninstall(bool upgrading)
    {
        // During an upgrade the service and firewall rule must survive.
        if (upgrading)
        {
            Log.Write("Uninstall is part of an upgrade; leaving the service and firewall rule in place");
            return 0;
        }

        // A missing service is skipped so the firewall rule is removed even when no service was
        // installed.
        if (ServiceExists())
        {
            RemoveService();
        }

        Run("netsh.exe", $"advfirewall firewall delete rule name=\"{FirewallRuleName}\"");
        return 0;
    }

    private static void AddFirewallRule(string serverPath)
    {
        // The old rule is deleted first so repeated installs never leave duplicate rules with the
        // same name; delete failing on a missing rule is harmless.
        Run("netsh.exe", $"advfirewall firewall delete rule name=\"{FirewallRuleName}\"");
        Run("netsh.exe",
            $"advfirewall firewall add rule name=\"{FirewallRuleName}\" dir=in action=allow " +
            $"program=\"{serverPath}\" enable=yes profile=domain,private " +
            $"description=\"Allows Ather Cores, web panels and peer Ather Admins to reach Ather Admin.\"");
    }

    private static void RemoveService()
    {
        Run("sc.exe", $"stop {ServiceName}");
        // Delete is issued only after the stop completes or 30 seconds pass, so the service is not
        // left marked for deletion while it is still running.
        WaitForServiceState("STOPPED", TimeSpan.FromSeconds(30));
        Run("sc.exe", $"delete {ServiceName}");
    }

    /// <summary>
    /// sc.exe query exits non-zero when the service does not exist or cannot be opened, so both
    /// read as absent.
    /// </summary>
    private static bool ServiceExists() => Run("sc.exe", $"query {ServiceName}") == 0;

    private static void WaitForServiceState(string state, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (DateTime.UtcNow < deadline)
        {
            // A non-zero exit code means the service cannot be queried at all.
            if (Run("sc.exe", $"query {ServiceName}", out var output, log: false) != 0
                || output.Contains(state, StringComparison.Ordinal))
            {
                return;
            }

            // Polls every 500 ms, so a 30 second timeout allows about 60 queries.
            Thread.Sleep(500);
        }

        Log.Write($"Timed out waiting for the service to reach {state}");
    }

    /// <summary>
    /// Creates the machine data directory with inheritable ACLs: SYSTEM
    /// and Administrators full control, users read/execute.
    /// </summary>
    private static void PrepareMachineDataDirectory()
    {
        Directory.CreateDirectory(MachineDataDirectory);
        // SIDs are used instead of account names so the grant works on localised Windows;
        // /inheritance:r drops inherited entries so only these three apply.
        Run("icacls.exe",
            $"\"{MachineDataDirectory}\" /inheritance:r /grant:r *S-1-5-18:(OI)(CI)F *S-1-5-32-544:(OI)(CI)F *S-1-5-32-545:(OI)(CI)RX");
    }

    /// <summary>
    /// Registers <c>ATHER_ADMIN_DATA_DIR</c> for the service. Environment
    /// variables in <c>HKLM\SYSTEM\CurrentControlSet\Services\&lt;name&gt;</c>
    /// (REG_MULTI_SZ <c>Environment</c>) join the service environment the
    /// SCM starts the process with, so the service agrees with an
    /// installer-run instance about where the data lives regardless of
    /// which account it runs as or which candidate directory exists.
    /// </summary>
    private static void SetServiceEnvironment()
    {
        using var key = Registry.LocalMachine.OpenSubKey(
            $@"SYSTEM\CurrentControlSet\Services\{ServiceName}", writable: true);
        if (key is null)
        {
            Log.Write("Service registry key not found; data directory variable not set");
            return;
        }

        // This overwrites any existing Environment value for the service with this single entry.
        key.SetValue("Environment", new[] { $"{ServerSettings.DataDirectoryOverrideVariable}={MachineDataDirectory}" },
            RegistryValueKind.MultiString);
        Log.Write($"Service data directory set to {MachineDataDirectory}");
    }

    private static int Run(string fileName, string arguments) =>
        Run(fileName, arguments, out _, log: true);

    private static int Run(string fileName, string arguments, out string output, bool log)
    {
        output = string.Empty;
        try
        {
            using var process = Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            if (process is null)
                return -1;

            // Both streams are read concurrently before waiting, so a child filling one pipe
            // cannot block and stall until the two-minute timeout.
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEndAsync();
            // A process still running after 120 seconds is killed and reported as -1, the same
            // code used when it cannot start.
            if (!process.WaitForExit(120_000))
            {
                process.Kill();
                return -1;
            }

            output = (stdout.Result + stderr.Result).Trim();
            if (log)
                Log.Write($"{fileName} {arguments} -> {process.ExitCode} {output}");
            return process.ExitCode;
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception)
        {
            Log.Write($"{fileName} could not be run: {ex.Message}");
            return -1;
        }
    }
}
