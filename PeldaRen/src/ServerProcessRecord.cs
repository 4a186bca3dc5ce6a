namespace PeldaRen;

using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Remembers which server process this desktop started, so a later desktop
/// process (or --stop-server) can recover ownership after the original is
/// gone. The process id alone isn't trusted: a start time is recorded too,
/// and a reused id with a different start time is ignored.
/// </summary>
public sealed class ServerProcessRecord(string stateDirectory)
{
    private readonly string _path = Path.Combine(stateDirectory, "server.pid");

    public void Write(Process process)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            // Format is "pid|startTicks" in UTC, for example "4312|638400000000000000". A failed
            // write is ignored, and ownership just can't be recovered later.
            File.WriteAllText(_path, $"{process.Id}|{process.StartTime.ToUniversalTime().Ticks}");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException or System.ComponentModel.Win32Exception)
        {
        }
    }

    /// <summary>
    /// The recorded process if it's still running and its start time matches
    /// the record; otherwise null, and the stale record is deleted.
    /// </summary>
    public Process? TryAdopt()
    {
        try
        {
            if (!File.Exists(_path))
            {
                return null;
            }

            var parts = File.ReadAllText(_path).Split('|');
            // A malformed record is deleted instead of kept.
            if (parts.Length != 2 || !int.TryParse(parts[0], out var pid) || !long.TryParse(parts[1], out var startTicks))
            {
                Delete();
                return null;
            }

            // Throws ArgumentException when no process has this id. The catch below handles it,
            // and the record is deleted.
            var process = Process.GetProcessById(pid);
            // A matching start time tells a reused pid apart, because a new process with the same id
            // has a different start time. Within a second, not to the tick: on Linux each process
            // works start times out from its own reading of the boot time.
            if (!process.HasExited && Math.Abs(process.StartTime.ToUniversalTime().Ticks - startTicks) < TimeSpan.TicksPerSecond)
            {
                return process;
            }
            // Disposed only when not returned. The caller owns a returned process.
            process.Dispose();
        }
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException or IOException or UnauthorizedAccessException or System.ComponentModel.Win32Exception)
        {
        }
        Delete();
        return null;
    }

    public void Delete()
    {
        try
        {
            File.Delete(_path);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}
