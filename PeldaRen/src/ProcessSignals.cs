namespace PeldaRen;

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Stops the owned server process tree. Linux/macOS: SIGTERM, so the server
/// can shut down gracefully; Kill is the fallback. Windows: kill the entire
/// tree (there's no console signal for a windowed process).
/// </summary>
public static class ProcessSignals
{
    private const int SigTerm = 15;

    /// <summary>
    /// Bound on first call, and it is only called outside Windows.
    /// </summary>
    [DllImport("libc", SetLastError = true)]
    private static extern int kill(int pid, int sig);

    public static void RequestStop(Process process)
    {
        try
        {
            // A process exiting meanwhile can throw here. That is caught below.
            if (process.HasExited)
            {
                return;
            }
            if (OperatingSystem.IsWindows())
            {
                process.Kill(entireProcessTree: true);
            }
            else
            {
                // The result is ignored. Only this pid gets SIGTERM, not its children, unlike
                // Kill.
                kill(process.Id, SigTerm);
            }
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception or NotSupportedException)
        {
        }
    }

    public static void Kill(Process process)
    {
        try
        {
            process.Kill(entireProcessTree: true);
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception or NotSupportedException)
        {
        }
    }
}
