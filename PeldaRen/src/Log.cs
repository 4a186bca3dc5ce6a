namespace PeldaRen;

using System;
using System.IO;

/// <summary>
/// Small file log. The desktop is usually started from the app bundle, where a
/// silent failure is otherwise invisible.
/// </summary>
public static class Log
{
    private static readonly object Gate = new();

    private static string? _path;

    public static void Initialize(string stateDirectory, string fileName = "desktop.log")
    {
        _path = Path.Combine(stateDirectory, fileName);
        try
        {
            // A log over 1,000,000 bytes is deleted at start-up, not rotated. Older entries are
            // lost.
            if (File.Exists(_path) && new FileInfo(_path).Length > 1_000_000)
            {
                File.Delete(_path);
            }
        }
        catch (IOException)
        {
        }
    }

    public static void Write(string message)
    {
        // Writes before Initialize are dropped.
        if (_path is null)
        {
            return;
        }

        // Serializes appends from the UI thread and background tasks within this process.
        lock (Gate)
        {
            try
            {
                File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
            }
        }
    }
}
