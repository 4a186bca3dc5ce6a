/*
 * Serves recent entries from RuntimeLogsSink as EventLogDto objects under read and write
 * authorization policies, and lets writers clear the sink through Flush.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class EventLogController : ControllerBase
    {
    private readonly ILogger<EventLogController> _logger;
    private readonly RuntimeLogsSink _runtimeSink;

    public EventLogController(
        ILogger<EventLogController> logger,
        RuntimeLogsSink runtimeSink)
        {
        _logger = logger;
        _runtimeSink = runtimeSink;
        }

    [Authorize(Policy = "EventLog_Read")]
    [HttpGet]
    public ActionResult<IEnumerable<EventLogDto>> Log([FromQuery] int count = 50, [FromQuery] string type = "all")
        {
        string currentUserName = HttpContext.Session.GetString("UserName")!;

        _logger.LogDebug("User {MyUserName} fetched EventLog at {Time}", currentUserName, DateTime.UtcNow);

        List<string> validTypes = new List<string>
        {
            "all",
            "error",
            "fatal",
            "warning",
            "debug",
            "information"
        };

        // Matching is case-sensitive, so an unknown or differently cased type such as "Error"
        // falls back to "all".
        if (!validTypes.Contains(type))
            {
            type = "all";
            }

        var logs = _runtimeSink.GetLogs(type);
        // Reverses the order the sink returns, then keeps count entries clamped to 1 through 500.
        // A count of 0 yields one entry, and a count of 1000 yields 500.
        var limitedLogs = logs.Reverse().Take(Math.Clamp(count, 1, 500));

        // Type is the name of the entry's level, and Event is its rendered message.
        return limitedLogs.Select(item => new EventLogDto
        {
            Event = item.RenderMessage(),
            Type = item.Level.ToString(),
            EventDate = item.Timestamp
        }).ToList();
        }

    [Authorize(Policy = "EventLog_Write")]
    [HttpGet]
    public ActionResult<bool> Flush()
        {
        // The result does not depend on FlushLogs: the endpoint always answers true.
        _runtimeSink.FlushLogs();
        return true;
        }


    [Authorize(Policy = "EventLog_Read")]
    [HttpGet]
    public ActionResult<bool> Export()
        {
        return Ok();
        }
    }
