/*
 * Exposes the entries held by RuntimeLogsSink over HTTP. It returns the latest entries of one
 * level, clears the sink, or exports every entry as a text file.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;
[ApiController]
[Route("api/[controller]/[Action]")]
public class EventLogController : ControllerBase
{
    private Microsoft.Extensions.Logging.ILogger<EventLogController> _logger;
    private RuntimeLogsSink _runtimeSink;
    public EventLogController(Microsoft.Extensions.Logging.ILogger<EventLogController> logger, RuntimeLogsSink runtimeSink)
    {
        _logger = logger;
        _runtimeSink = runtimeSink;
    }


    [Authorize(Policy = "EventLog_Read")]
    [HttpGet]
    public ActionResult<IEnumerable<EventLogDto>> Log([FromQuery] int count = 50, [FromQuery] string type = "all")
    {
        // Null when the session has no user name; it is logged as is.
        var myUserName = HttpContext.Session.GetString("UserName");
        _logger.LogDebug("User {MyUserName} fetched EventLog at {Time}", myUserName, DateTime.UtcNow);
        var acceptableEvents = new List<string> { "all", "error", "fatal", "warning", "debug", "information" };
        // The match is exact and case-sensitive, so "Error" or an unknown word falls back to "all"
        // instead of failing.
        if (!acceptableEvents.Contains(type)) { type = "all"; }

        var queue = _runtimeSink.GetLogs(type);

        // The sink order is oldest first, so reversing and taking returns the newest entries.
        // count is clamped: 0 gives 1 entry, 1000 gives 500.
        return queue.Reverse().Take(Math.Clamp(count, 1, 500)).Select(item =>
           new EventLogDto
            {
                Event = item.RenderMessage(),
                Type = item.Level.ToString(),
                EventDate = item.Timestamp
            }
        ).ToList();
    }

    [Authorize(Policy = "EventLog_Write")]
    [HttpGet]
    public ActionResult<bool> Flush()
    {
        // Clears the sink and always reports true.
        _runtimeSink.FlushLogs();
        return true;
    }

    [Authorize(Policy = "EventLog_Read")]
    [HttpGet]
    public IActionResult Export()
    {
        // Every entry the runtime sink holds, oldest first, one line each, as a text file.
        var lines = _runtimeSink.GetLogs().Select(item => $"{item.Timestamp:O} {item.Level} {item.RenderMessage()}");
        // Timestamps use the round-trip "O" format. The final newline means the last entry also
        // ends with one.
        return File(System.Text.Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n"), "text/plain", "eventlog.txt");
    }
}
