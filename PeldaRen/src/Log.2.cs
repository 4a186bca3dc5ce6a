namespace PeldaRen;

/// <summary>
/// Append-only session log. The desktop launcher's state folder lives
/// under LocalApplicationData; the server's log lives in its own data
/// directory and is resolved separately.
/// </summary>
public static class Log
{
    private static readonly object Gate = new();
    private static string? _path;

    /// <summary>
    /// Initialize can be called again and simply redirects later writes to the new file.
    /// </summary>
    public static void Initialize(string stateDirectory, string fileName = "desktop.log")
    {
        _path = Path.Combine(stateDirectory, fileName);
        try
        {
            // A log over about 1 MB is discarded whole at start rather than trimmed, so one
            // session's history is always kept.
            if (File.Exists(_path) && new FileInfo(_path).Length > 1_000_000)
                File.Delete(_path);
        }
        catch (IOException)
        {
        }
    }

    public static void Write(string message)
    {
        // Writes before Initialize are silently dropped.
        if (_path is null)
            return;

        // The lock serialises writers from the UI thread and background tasks so appended lines do
        // not interleave.
        lock (Gate)
        {
            try
            {
                File.AppendAllText(_path,
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Logging must never break the application.
            }
        }
    }
}
