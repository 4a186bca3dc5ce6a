using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Notifications;

/// <summary>
/// Shapes how fast alerts go out: a per-recipient ceiling over a configurable
/// window, a per-channel ceiling per rolling hour, and a dedup window for a
/// condition that keeps being raised.
///
/// Alerts held back by a ceiling are counted per recipient and later summarised
/// in one digest. All state is in memory and time comes from the injected clock.
/// </summary>
public sealed class NotificationRateLimiter
{
    /// <summary>
    /// Fixed, unlike the recipient window, which comes from settings on each call.
    /// </summary>
    private static readonly TimeSpan ChannelWindow = TimeSpan.FromHours(1);

    private readonly TimeProvider _clock;

    /// <summary>Per recipient, newest last; a sent instant older than its window is ignored.</summary>
    private readonly Dictionary<long, Queue<DateTimeOffset>> _recipientSends = new();
    /// <summary>
    /// Per channel, newest last, shared by every recipient that channel delivers to.
    /// </summary>
    private readonly Dictionary<long, Queue<DateTimeOffset>> _channelSends = new();

    /// <summary>Last time a given (recipient, source, condition) was raised, for <c>DedupeMinutes</c>.</summary>
    private readonly Dictionary<(long Recipient, long Source, string Condition), DateTimeOffset> _lastRaised = new();

    /// <summary>Events that passed the rules but not the quota, counted per recipient and summarised.</summary>
    private readonly Dictionary<long, Held> _held = new();


    /// <summary>
    /// Not thread-safe: the dictionaries are unguarded, so callers must serialise access.
    /// </summary>
    public NotificationRateLimiter(TimeProvider clock) => _clock = clock;

    /// <summary>
    /// The single decision the dispatcher asks before every delivery: a repeat of the
    /// same raised condition is dropped inside its dedup window, and otherwise the
    /// recipient's and the channel's ceilings are applied. A send that clears both
    /// ceilings is charged against both.
    /// </summary>
    public RateDecision Decide(NotificationSettingsModel settings, long channelId, long recipientId, NotificationMessage message)
    {
        var now = _clock.GetUtcNow();

        // Only a real raise with a condition is deduplicated; clears, synthetics and events
        // without a condition always pass through to the ceilings.
        if (!message.IsSynthetic
            && message.Kind == SystemEventKind.Raised
            && message.ConditionId is not null)
        {
            var key = (recipientId, message.SourceId, message.ConditionId);
            if (_lastRaised.TryGetValue(key, out var previous)
                && now - previous < TimeSpan.FromMinutes(Math.Max(0, settings.DedupeMinutes)))
            {
                // A duplicate is neither counted as held nor charged against either ceiling.
                return RateDecision.Duplicate;
            }
        }

        // Checking aged-out sends here also trims them, so queues shrink only when asked about.
        if (!HasRoom(settings, channelId, recipientId, now))
        {
            // A summary for a burst, not one message per event: the point of the
            // limit is not to trade a flood of notifications for an equal number
            // that arrive late.

            if (!message.IsSynthetic)
            {
                // Synthetic sends are refused and not counted: a test or a digest
                // is not an alert to be summarised.
                if (!_held.TryGetValue(recipientId, out var held))
                {
                    // The digest goes to the channel of the first alert held for this recipient;
                    // later held alerts on other channels are counted but routed there.
                    _held[recipientId] = held = new Held { ChannelId = channelId };
                }

                held.Count++;
                // Relies on SystemEventSeverity being ordered by rising severity.
                if (message.Severity > held.Highest)
                {
                    held.Highest = message.Severity;
                }
            }

            return RateDecision.RateLimited;
        }

        // Charged only after both ceilings pass, so a refused send costs nothing.
        Record(channelId, recipientId, now);
        if (!message.IsSynthetic
            && message.Kind == SystemEventKind.Raised
            && message.ConditionId is not null)
        {
            // The dedup clock starts at the last send, not the last attempt, so a rate-limited
            // raise can be sent again later.
            _lastRaised[(recipientId, message.SourceId, message.ConditionId)] = now;
        }
        else if (!message.IsSynthetic && message.Kind == SystemEventKind.Cleared && message.ConditionId is not null)
        {
            // A sent clear ends the condition, so its next raise is new rather than a repeat.
            _lastRaised.Remove((recipientId, message.SourceId, message.ConditionId));
        }

        return RateDecision.Send;
    }

    /// <summary>
    /// Delivers one "N further alerts" per recipient that had any held back, once
    /// there is room again. Claiming the digest charges the window exactly as a real
    /// alert would, so the summary cannot itself blow the quota it is reporting on.
    /// </summary>
    /// <remarks>
    /// A digest that cannot be sent yet stays held and is offered again on a later call.
    /// </remarks>
    public IReadOnlyList<(long ChannelId, long RecipientId, int Suppressed, SystemEventSeverity Highest)> TakeDueDigests(NotificationSettingsModel settings)
    {
        var now = _clock.GetUtcNow();
        var due = new List<(long, long, int, SystemEventSeverity)>();

        // Copied first because entries are removed inside the loop.
        foreach (var (recipientId, held) in _held.ToList())
        {
            // A recipient still at its ceiling keeps its count, and later held alerts add to it.
            if (held.Count == 0 || !HasRoom(settings, held.ChannelId, recipientId, now))
            {
                continue;
            }

            Record(held.ChannelId, recipientId, now);
            due.Add((held.ChannelId, recipientId, held.Count, held.Highest));
            _held.Remove(recipientId);
        }

        // Dedup pruning rides on the digest call, so the map grows between calls.
        PruneDedupe(settings, now);
        return due;
    }

    /// <summary>A recipient's ledger is finished with once it is deleted or opted out.</summary>
    public void Forget(long recipientId)
    {
        // Channel queues stay, since other recipients share them.
        _recipientSends.Remove(recipientId);
        _held.Remove(recipientId);
        foreach (var key in _lastRaised.Keys.Where(k => k.Recipient == recipientId).ToList())
        {
            _lastRaised.Remove(key);
        }
    }

    // MARK: - Internals

    private bool HasRoom(NotificationSettingsModel settings, long channelId, long recipientId, DateTimeOffset now)
    {
        // Settings are floored so a zero or negative value cannot block every send: at least a
        // one-minute window and one send each.
        var window = TimeSpan.FromMinutes(Math.Max(1, settings.RecipientWindowMinutes));

        var recipient = Trim(_recipientSends, recipientId, now - window);
        var channel = Trim(_channelSends, channelId, now - ChannelWindow);

        return recipient < Math.Max(1, settings.RecipientBurst)
            && channel < Math.Max(1, settings.ChannelMaxPerHour);
    }

    private void Record(long channelId, long recipientId, DateTimeOffset now)
    {
        Queue(_recipientSends, recipientId).Enqueue(now);
        Queue(_channelSends, channelId).Enqueue(now);
    }

    /// <summary>Drops sends that have aged out, and returns what remains inside the window.</summary>
    private static int Trim(Dictionary<long, Queue<DateTimeOffset>> sends, long key, DateTimeOffset cutoff)
    {
        if (!sends.TryGetValue(key, out var queue)) return 0;

        // A send exactly at the cutoff counts as expired; the window is half-open.
        while (queue.Count > 0 && queue.Peek() <= cutoff)
        {
            queue.Dequeue();
        }

        return queue.Count;
    }

    private static Queue<DateTimeOffset> Queue(Dictionary<long, Queue<DateTimeOffset>> sends, long key)
    {
        if (!sends.TryGetValue(key, out var queue))
        {
            sends[key] = queue = new Queue<DateTimeOffset>();
        }
        return queue;
    }

    /// <summary>
    /// Forgets a condition once its own window has passed, so the map scales with the
    /// number of alerts raised recently rather than with every alert ever seen.
    /// </summary>
    private void PruneDedupe(NotificationSettingsModel settings, DateTimeOffset now)
    {
        var window = TimeSpan.FromMinutes(Math.Max(0, settings.DedupeMinutes));
        // Same window and comparison as Decide, so a pruned entry would no longer have blocked
        // anything.
        foreach (var entry in _lastRaised.Where(p => now - p.Value >= window).Select(p => p.Key).ToList())
        {
            _lastRaised.Remove(entry);
        }
    }

    private sealed class Held
    {
        public long ChannelId;
        public int Count;
        public SystemEventSeverity Highest;
    }
}
