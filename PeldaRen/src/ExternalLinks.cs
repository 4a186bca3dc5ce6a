namespace PeldaRen;

using System;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// The web UI opens outside links through a
/// <c>window.external.sendMessage('open:&lt;url&gt;')</c> call instead of
/// <c>window.open</c>. The desktop shell answers the message by handing the
/// URL to the OS default browser. Only https links whose host is one this
/// product trusts are opened, so a compromised page can't use this to launch
/// anything else.
/// </summary>
public static class ExternalLinks
{
    public const string Prefix = "open:";

    private static readonly string[] AllowedHosts = ["vendor-site.example"];

    /// <summary>
    /// Returns the URL when <paramref name="message"/> is an "open:" request
    /// for a trusted host over https; otherwise null.
    /// </summary>
    public static Uri? TryParse(string? message)
    {
        if (message is null || !message.StartsWith(Prefix, StringComparison.Ordinal))
        {
            return null;
        }

        if (!Uri.TryCreate(message[Prefix.Length..].Trim(), UriKind.Absolute, out var uri)
            || uri.Scheme != Uri.UriSchemeHttps
            || !string.IsNullOrEmpty(uri.UserInfo)
            || !uri.IsDefaultPort)
        {
            return null;
        }

        // IdnHost gives the punycode form. A trailing dot is dropped so "vendor-site.example."
        // matches like "vendor-site.example".
        var host = uri.IdnHost.TrimEnd('.');
        // Matches the host itself or any subdomain. The "." prefix keeps
        // "othervendor-site.example" from matching.
        return AllowedHosts.Any(h => host.Equals(h, StringComparison.OrdinalIgnoreCase)
            || host.EndsWith("." + h, StringComparison.OrdinalIgnoreCase))
            ? uri
            : null;
    }

    /// <summary>
    /// Opens an "open:" message's URL in the OS default browser; returns
    /// whether the message was one (and whether launching succeeded).
    /// </summary>
    public static bool TryOpen(string? message)
    {
        var uri = TryParse(message);
        if (uri is null)
        {
            return false;
        }

        try
        {
            // With UseShellExecute the URL goes to the default browser instead of being run as a
            // program.
            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            return true;
        }
        catch (Exception ex)
        {
            Log.Write($"Opening {uri} in the browser failed: {ex.Message}");
            return false;
        }
    }
}
