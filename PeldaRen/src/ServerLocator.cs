namespace PeldaRen;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Finds the QuameniaAdmin server binary bundled next to the desktop.
/// </summary>
public static class ServerLocator
{
    /// <summary>Environment variable that overrides bundled-server discovery (used in development).</summary>
    public const string ServerPathOverrideVariable = "QUAMENIA_ADMIN_SERVER_PATH";

    /// <summary>
    /// The first existing candidate wins, so list order is priority. Returns null when none exists.
    /// </summary>
    public static string? Locate() => Candidates().FirstOrDefault(File.Exists);

    public static List<string> Candidates()
    {
        var overridePath = Environment.GetEnvironmentVariable(ServerPathOverrideVariable);
        if (!string.IsNullOrWhiteSpace(overridePath))
        {
            // A set override is the only candidate, even when that file is missing. Locate then
            // returns null and does not fall back.
            return [Path.GetFullPath(overridePath)];
        }

        // Only Windows uses the .exe suffix.
        var executable = OperatingSystem.IsWindows() ? "QuameniaAdmin.exe" : "QuameniaAdmin";
        // Next to the desktop first, then its parent directory.
        var candidates = new List<string>
        {
            Path.Combine(AppContext.BaseDirectory, executable),
            Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", executable)),
        };

        // On macOS the server may sit in a "server" folder inside the bundle.
        if (OperatingSystem.IsMacOS())
        {
            candidates.Add(Path.Combine(AppContext.BaseDirectory, "server", executable));
        }

        // Installed servers outside Windows: /usr/local/bin, then /usr/bin.
        if (!OperatingSystem.IsWindows())
        {
            candidates.Add(Path.Combine("/usr/local/bin", executable));
            candidates.Add(Path.Combine("/usr/bin", executable));
        }

        return candidates;
    }

    /// <summary>
    /// Lists every path tried, so the user can see where the server was looked for.
    /// </summary>
    public static string NotFoundMessage() =>
        $"No Quamenia Admin server is answering at {ServerSettings.ResolveServerUri()}, and the server program wasn't found. " +
        $"Looked in: {string.Join(", ", Candidates())}. Reinstall Quamenia Admin, or set {ServerPathOverrideVariable}.";
}
