namespace PeldaRen;

using System;
using System.Diagnostics;

/// <summary>
/// Opens files and folders in the platform's default program (which, for a
/// file, is its registered application).
/// </summary>
public static class Shell
{
    public static void Open(string target)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                // Shell execute opens the target with its associated program. The handle is
                // disposed at once because nothing waits on it.
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true })?.Dispose();
            }
            else
            {
                var opener = OperatingSystem.IsMacOS() ? "open" : "xdg-open";
                // ArgumentList passes the target as one argument, so spaces need no quoting and no
                // shell parses it.
                Process.Start(new ProcessStartInfo(opener) { UseShellExecute = false, ArgumentList = { target } })?.Dispose();
            }
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Log.Write("Could not open " + target + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Runs a program without a console window (Windows) and not waiting for it.
    /// </summary>
    public static void Run(string fileName, params string[] arguments)
    {
        try
        {
            var startInfo = new ProcessStartInfo(fileName)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            foreach (var argument in arguments)
            {
                // Each argument is passed as given, without manual quoting.
                startInfo.ArgumentList.Add(argument);
            }
            // Not waited on. Disposing only releases the handle, and the child keeps running.
            Process.Start(startInfo)?.Dispose();
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Log.Write("Could not run " + fileName + ": " + ex.Message);
        }
    }
}
