/*
 * Supplies the placeholder page the window loads first and the three JSON messages the host pushes
 * into it. The page's script sends 'ready' once it has loaded and 'retry' when its button is
 * clicked. The host replies with messages whose type field picks one branch of the script: status
 * shows text with the spinner, error hides the spinner and shows the retry button, and navigate
 * replaces the page with the given URL.
 */
using System.Text.Json;

namespace PeldaRen;

/// <summary>
/// The shell document shown inside the native window while the server
/// starts and while it is unreachable. Once the server answers, the shell
/// navigates the whole window to the server's own UI.
/// </summary>
public static class Pages
{
    /// <summary>
    /// Light and dark palettes come from CSS variables switched by prefers-color-scheme. The script
    /// depends on window.external.receiveMessage and window.external.sendMessage being supplied by
    /// the hosting web view, and it registers its receiver before announcing 'ready', so no reply
    /// can arrive before a handler exists.
    /// </summary>
    public const string ShellHtml = """
        <!doctype html>
        <html><head><meta charset="utf-8"><title>Ather Admin</title>
        <style>
          :root { color-scheme: light dark; --bg: #f6f7f9; --fg: #1d2330; --muted: #5b6475; --accent: #3a6df0; --card: #ffffff; --border: #dde1e8; }
          @media (prefers-color-scheme: dark) { :root { --bg: #14171d; --fg: #e8ebf1; --muted: #9aa3b5; --accent: #7c9cff; --card: #1d2129; --border: #2d323d; } }
          html, body { height: 100%; margin: 0; }
          body { background: var(--bg); color: var(--fg); font: 15px/1.5 system-ui, -apple-system, "Segoe UI", sans-serif; display: grid; place-items: center; }
          .card { max-width: 520px; margin: 16px; padding: 32px; background: var(--card); border: 1px solid var(--border); border-radius: 12px; text-align: center; overflow-wrap: anywhere; }
          h1 { font-size: 20px; margin: 0 0 8px; }
          p { color: var(--muted); margin: 0 0 20px; }
          .spinner { width: 28px; height: 28px; margin: 0 auto 20px; border: 3px solid var(--border); border-top-color: var(--accent); border-radius: 50%; animation: spin 0.9s linear infinite; }
          @keyframes spin { to { transform: rotate(360deg); } }
          button { font: inherit; padding: 8px 20px; border-radius: 8px; border: 0; background: var(--accent); color: #fff; cursor: pointer; }
          [hidden] { display: none !important; }
        </style></head>
        <body>
          <div class="card">
            <div class="spinner" id="spinner"></div>
            <h1 id="title">Ather Admin</h1>
            <p id="text">Starting…</p>
            <button id="retry" hidden>Try again</button>
          </div>
          <script>
            var spinner = document.getElementById('spinner');
            var title = document.getElementById('title');
            var text = document.getElementById('text');
            var retry = document.getElementById('retry');
            function showStatus(message) {
              spinner.hidden = false; retry.hidden = true;
              title.textContent = 'Ather Admin'; text.textContent = message;
            }
            window.external.receiveMessage(function (raw) {
              var message = JSON.parse(raw);
              if (message.type === 'status') {
                showStatus(message.text);
              } else if (message.type === 'error') {
                spinner.hidden = true; retry.hidden = false;
                title.textContent = "Ather Admin couldn't start"; text.textContent = message.text;
              } else if (message.type === 'navigate') {
                showStatus('Opening Ather Admin…');
                window.location.replace(message.url);
              }
            });
            retry.addEventListener('click', function () {
              showStatus('Starting…');
              window.external.sendMessage('retry');
            });
            window.external.sendMessage('ready');
          </script>
        </body></html>
        """;

    public static string Status(string text) =>
        JsonSerializer.Serialize(new { type = "status", text });

    /// <summary>
    /// The error text replaces the card's message, and the spinner gives way to the retry button,
    /// whose click sends 'retry' back to the host.
    /// </summary>
    public static string Error(string text) =>
        JsonSerializer.Serialize(new { type = "error", text });

    /// <summary>
    /// The URL is written with Uri.ToString, and the shell passes it to location.replace, so the
    /// shell page does not stay in the window's history.
    /// </summary>
    public static string Navigate(Uri url) =>
        JsonSerializer.Serialize(new { type = "navigate", url = url.ToString() });
}
