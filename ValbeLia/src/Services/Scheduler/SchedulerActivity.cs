using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The recorded trail of an event: who made which change to the schedule,
/// when, and in what order - and how it reached this instance.
/// </summary>
/// <remarks>
/// Contributions from peers are not recorded twice. A change that arrives over
/// the feed is copied into the local database one time, identified by the guid
/// the instance that recorded it gave it.
/// </remarks>
public static class SchedulerActivity
{
	/// <summary>
	/// Write one change *now*, in the caller's database transaction alongside
	/// whatever it changed. The version is advanced and the row staged; the caller
	/// saves.
	/// </summary>
	/// <remarks>
	/// Seen marks it already read, which it is when it is this instance's own
	/// hand on the row.
	/// </remarks>
	public static SchedulerEventChangeModel Share(AppDbContext context, SchedulerEventModel schedulerEvent, SchedulerEventChangeType type, string actor, string note, bool seenHere, string? changeGuid = null)
	{
		// The number is raised before the row is built so the row carries the new value. Unheard
		// sends rows above a participant's delivered version, so a participant last brought to the
		// old number receives this one.
		schedulerEvent.ScheduleVersion++;

		SchedulerEventChangeModel change = new()
		{
			Id = null,
			ChangeGuid = changeGuid ?? Guid.NewGuid().ToString("N"),
			SchedulerEventModelId = schedulerEvent.Id!.Value,
			ChangeType = type,
			UserName = actor,
			AtUtcMs = Now(),
			Note = note,
			// Delivery is judged by the version a participant has been given, so
			// the change carries this instance's current number - the one a
			// feed will be asked for next.
			ScheduleVersion = schedulerEvent.ScheduleVersion,
			// This instance's own hand on it - it was said here, by a user of here.
			Federated = true,
			ReadAtUtcMs = seenHere ? Now() : null
		};

		context.SchedulerEventChange.Add(change);

		return change;
	}

	/// <summary>
	/// Share the feed differences this save opened or withdrew. Returns whether
	/// anything was shared, so the caller knows to spread the event.
	/// </summary>
	public static bool ShareFeedChanges(AppDbContext context, SchedulerEventModel schedulerEvent, string actor, IReadOnlyDictionary<string, string> before, IReadOnlyDictionary<string, string> after, bool seenHere)
	{
		// Feeds are matched by key and reported by value. A key present on both sides with a
		// changed value counts as neither published nor withdrawn.
		List<string> published = after.Where(f => !before.ContainsKey(f.Key)).Select(f => f.Value).ToList();
		List<string> withdrawn = before.Where(f => !after.ContainsKey(f.Key)).Select(f => f.Value).ToList();

		if (published.Count > 0)
		{
			// Each Share call advances the version on its own, so a save that both publishes and
			// withdraws raises it by two.
			Share(context, schedulerEvent, SchedulerEventChangeType.FeedAdded, actor, $"{actor} published {Describe(published)}", seenHere);
		}

		if (withdrawn.Count > 0)
		{
			Share(context, schedulerEvent, SchedulerEventChangeType.FeedRemoved, actor, $"{actor} withdrew {Describe(withdrawn)}", seenHere);
		}

		return published.Count > 0 || withdrawn.Count > 0;
	}

	private static string Describe(IReadOnlyList<string> labels)
	{
		// For example, ["a"] gives "feed a" and ["a", "b"] gives "2 feeds: a, b". Callers only
		// pass non-empty lists.
		return labels.Count == 1
			? $"feed {labels[0]}"
			: $"{labels.Count} feeds: {string.Join(", ", labels)}";
	}

	/// <summary>
	/// Record something addressed to this instance's users that is not shared
	/// with the other participants.
	/// </summary>
	/// <remarks>
	/// Not part of what the next call shares back: the shared version is not
	/// advanced, and the row is not Federated. It stays unread until a user
	/// here has seen it.
	/// </remarks>
	public static void Notify(AppDbContext context, SchedulerEventModel schedulerEvent, SchedulerEventChangeType type, string actor, string note)
	{
		context.SchedulerEventChange.Add(new SchedulerEventChangeModel()
		{
			Id = null,
			SchedulerEventModelId = schedulerEvent.Id!.Value,
			ChangeType = type,
			UserName = actor,
			AtUtcMs = Now(),
			Note = note,
			ScheduleVersion = schedulerEvent.ScheduleVersion,
			Federated = false,
			ReadAtUtcMs = null
		});
	}

	/// <summary>
	/// Record this instance's own account of what it did, shared with no one.
	/// </summary>
	/// <remarks>
	/// The same shape as <see cref="Notify"/>: the shared version is not
	/// advanced and the row is not Federated. Seen the second it is said:
	/// this instance's own hand on it.
	/// </remarks>
	public static void Note(AppDbContext context, SchedulerEventModel schedulerEvent, SchedulerEventChangeType type, string actor, string note)
	{
		context.SchedulerEventChange.Add(new SchedulerEventChangeModel()
		{
			Id = null,
			SchedulerEventModelId = schedulerEvent.Id!.Value,
			ChangeType = type,
			UserName = actor,
			AtUtcMs = Now(),
			Note = note,
			ScheduleVersion = schedulerEvent.ScheduleVersion,
			Federated = false,
			ReadAtUtcMs = Now()
		});
	}

	/// <summary>
	/// Copy changes the administrator's feed named that this instance has not yet heard.
	/// Returns whether anything was copied, so the caller knows a detail to mark.
	/// </summary>
	/// <remarks>
	/// A change already heard is matched on its guid and recorded no second time:
	/// the known set is loaded first, including rows staged but not yet saved, so
	/// a repeat within the one batch is caught too. A change whose actor is this
	/// instance's own user is marked read.
	/// </remarks>
	public static async Task<bool> Ingest(AppDbContext context, SchedulerEventModel schedulerEvent, IReadOnlyCollection<SchedulerFederationChangeDto> changes, string? localName, CancellationToken cancellationToken)
	{
		// Nothing to copy, so the database is not queried.
		if (changes == null || changes.Count == 0)
		{
			return false;
		}

		List<string> guids = changes.Select(c => c.ChangeGuid).ToList();

		// Only this batch's guids are looked up, and only for this event. A guid recorded under
		// another event does not block the copy.
		HashSet<string> heard = (await context.SchedulerEventChange
			.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value && guids.Contains(c.ChangeGuid!))
			.Select(c => c.ChangeGuid!)
			.ToListAsync(cancellationToken))
			.ToHashSet(StringComparer.Ordinal);

		// Tracked rows include changes staged earlier on this context by Share or by a previous
		// Ingest that has not been saved yet. Without them, those changes would be staged twice.
		heard.UnionWith(context.ChangeTracker
			.Entries<SchedulerEventChangeModel>()
			.Where(e => e.Entity.SchedulerEventModelId == schedulerEvent.Id!.Value)
			.Select(e => e.Entity.ChangeGuid!));

		bool ingested = false;

		foreach (SchedulerFederationChangeDto change in changes)
		{
			// A blank guid gives nothing to match a repeat on, so that change is dropped. A false
			// result from Add also catches a guid that appears twice in this batch.
			if (string.IsNullOrWhiteSpace(change.ChangeGuid) || !heard.Add(change.ChangeGuid))
			{
				continue;
			}

			// The match is ordinal and case-sensitive. When there is no local name, no change
			// counts as this instance's own.
			bool mine = localName != null && string.Equals(change.ActorName, localName, StringComparison.Ordinal);
			context.SchedulerEventChange.Add(new SchedulerEventChangeModel()
			{
				Id = null,
				SchedulerEventModelId = schedulerEvent.Id!.Value,
				ChangeGuid = Truncate(change.ChangeGuid, 64),
				ChangeType = change.ChangeType,
				UserName = Truncate(change.ActorName, 200),
				AtUtcMs = change.AtUtcMs,
				Note = Truncate(change.Note, 1000),
				// In step with the feed it arrived on, so it is not picked up
				// again as if this instance had done it itself.
				ScheduleVersion = schedulerEvent.ScheduleVersion,
				Federated = true,
				ReadAtUtcMs = mine ? Now() : null
			});

			ingested = true;
		}

		return ingested;
	}

	/// <summary>
	/// The shared changes a participant has not yet been given.
	/// </summary>
	/// <remarks>
	/// Judged by the version a participant was last brought up to, oldest first.
	/// Bounded below by the moment they joined, so what was said before that is
	/// not opened to them.
	/// </remarks>
	public static async Task<List<SchedulerFederationChangeDto>> Unheard(AppDbContext context, long eventId, int deliveredVersion, long? joinedAtUtcMs, CancellationToken cancellationToken)
	{
		// With no join time every shared change qualifies, because AtUtcMs is never below zero.
		long since = joinedAtUtcMs ?? 0;

		// Only Federated rows are shared, so Notify and Note rows never leave this instance.
		// Copied rows keep the sender's timestamp, so the order follows when a change was said,
		// not when it was stored.
		return await context.SchedulerEventChange
			.Where(c => c.SchedulerEventModelId == eventId && c.Federated && c.ScheduleVersion > deliveredVersion && c.AtUtcMs >= since)
			.OrderBy(c => c.AtUtcMs)
			.Select(c => new SchedulerFederationChangeDto()
			{
				ChangeGuid = c.ChangeGuid,
				ChangeType = c.ChangeType,
				ActorName = c.UserName,
				AtUtcMs = c.AtUtcMs,
				Note = c.Note
			})
			.ToListAsync(cancellationToken);
	}

	/// <summary>
	/// This projection matches the one in Unheard, so both must be kept to the same fields.
	/// </summary>
	public static SchedulerFederationChangeDto ToDto(SchedulerEventChangeModel row)
	{
		return new SchedulerFederationChangeDto()
		{
			ChangeGuid = row.ChangeGuid,
			ChangeType = row.ChangeType,
			ActorName = row.UserName,
			AtUtcMs = row.AtUtcMs,
			Note = row.Note
		};
	}

	/// <summary>
	/// Clip anything to the width the column carries - a long note is no reason
	/// to lose the change it made.
	/// </summary>
	private static string? Truncate(string? text, int length)
	{
		// A null passes through unchanged. For example, a 1200-character note with length 1000
		// keeps its first 1000 characters.
		return text != null && text.Length > length
			? text.Substring(0, length)
			: text;
	}

	private static long Now()
	{
		// Milliseconds since the Unix epoch, the unit that AtUtcMs and the join time are compared
		// in.
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
