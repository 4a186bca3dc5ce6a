/*
 * Holds the start-up page shown in the window and builds the JSON messages the host sends to it.
 * The page script parses each incoming message and switches on its type: "status" shows the
 * spinner with text, "error" hides the spinner and shows a retry button, and "navigate" leaves the
 * shell for the given URL. The page sends "ready" once its handler is registered and "retry" when
 * the button is clicked.
 */
namespace PeldaRen;

using System;
using System.Text.Json;

/// <summary>
/// HTML shown in the window. The page talks to this host over
/// window.external.sendMessage/receiveMessage (the JSON contract used by the
/// other Quamenia desktops).
/// </summary>
public static class Pages
{
    /// <summary>
    /// The receive handler is registered before "ready" is sent. Any raw message that isn't JSON
    /// makes JSON.parse throw, and unknown types are ignored. Location.replace keeps the shell page
    /// out of the back history.
    /// </summary>
    public const string ShellHtml = """
<!doctype html>
<html><head><meta charset="utf-8"><title>Quamenia Admin</title>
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
    <h1 id="title">Quamenia Admin</h1>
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
      title.textContent = 'Quamenia Admin'; text.textContent = message;
    }
    window.external.receiveMessage(function (raw) {
      var message = JSON.parse(raw);
      if (message.type === 'status') {
        showStatus(message.text);
      } else if (message.type === 'error') {
        spinner.hidden = true; retry.hidden = false;
        title.textContent = "Quamenia Admin couldn't start"; text.textContent = message.text;
      } else if (message.type === 'navigate') {
        showStatus('Opening Quamenia Admin…');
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

    /// <summary>
    /// Anonymous-type properties serialize in declaration order, so Status("Ready") gives
    /// {"type":"status","text":"Ready"}. Quotes or newlines in text survive JSON.parse, and
    /// textContent shows them literally.
    /// </summary>
    public static string Status(string text) => JsonSerializer.Serialize(new { type = "status", text });

    /// <summary>
    /// Same shape as Status. The page keeps the spinner hidden until Try again calls showStatus.
    /// </summary>
    public static string Error(string text) => JsonSerializer.Serialize(new { type = "error", text });

    /// <summary>
    /// The page hands url unchanged to location.replace.
    /// </summary>
    public static string Navigate(Uri url) => JsonSerializer.Serialize(new { type = "navigate", url = url.ToString() });
}
