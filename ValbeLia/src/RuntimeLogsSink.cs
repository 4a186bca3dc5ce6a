/*
 * Serilog sink that keeps the most recent 500 log events in memory for later reading. Emit,
 * GetLogs and FlushLogs all lock the same list, so writes, reads and clears never overlap. GetLogs
 * returns a copied snapshot, filtered by a level name. A name it does not recognise returns every
 * stored event.
 */
using System.Collections.Immutable;
using Serilog.Core;
using Serilog.Events;

namespace ValbeLia
{
    public class RuntimeLogsSink : ILogEventSink
    {
        public const int MaxLogs = 500;
        private readonly List<LogEvent> _logEvents = new(MaxLogs);

        public void Emit(LogEvent logEvent)
        {
            lock (_logEvents)
            {
                // When the list is full, the oldest event at index 0 is dropped before the new one
                // is added. The count therefore never exceeds MaxLogs, and the list stays in
                // arrival order.
                if (_logEvents.Count == MaxLogs) _logEvents.RemoveAt(0);
                _logEvents.Add(logEvent);
            }
        }

        public ImmutableArray<LogEvent> GetLogs(string type = "all")
        {
            lock (_logEvents)
            {
                // Matching is exact and case-sensitive, so "Error" or "verbose" falls through to
                // the unfiltered default.
                switch (type)
                {
                    case "debug":
                        return _logEvents.Where(x => x.Level == LogEventLevel.Debug).ToArray()
                            .ToImmutableArray();
                    case "error":
                        return _logEvents.Where(x => x.Level == LogEventLevel.Error).ToArray()
                            .ToImmutableArray();
                    case "fatal":
                        return _logEvents.Where(x => x.Level == LogEventLevel.Fatal).ToArray()
                            .ToImmutableArray();
                    case "warning":
                        return _logEvents.Where(x => x.Level == LogEventLevel.Warning).ToArray()
                            .ToImmutableArray();
                    case "information":
                        return _logEvents.Where(x => x.Level == LogEventLevel.Information).ToArray()
                            .ToImmutableArray();
                    default:
                        return _logEvents.ToArray().ToImmutableArray();
                }
            }
        }

        public void FlushLogs()
        {
            lock (_logEvents)
            {
                _logEvents.Clear();
            }
        }
    }
}
