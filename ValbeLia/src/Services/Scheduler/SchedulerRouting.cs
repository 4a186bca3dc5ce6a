using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The event's routing data: its feeds, its port slots, and the bindings that say which
/// cores carry what.
/// 
/// Each participant owns their feed list. Other participants' feeds are mirrored from
/// what their publisher sends. A standalone feed claims a free port slot and is carried
/// on a hidden partyline of its own.
/// </summary>
public class SchedulerRouting(AppDbContext context)
{
	private AppDbContext db = context;

	public const int MaxFeedKeyLength = 100;

	/// <summary>
	/// Prefix of a hidden partyline's key.
	/// </summary>
	public const string HiddenLineKeyPrefix = "feed-";

	public static string NewFeedKey() => "f-" + Guid.NewGuid().ToString("N")[..12];

	public static string HiddenLineKey(string feedKey) => HiddenLineKeyPrefix + feedKey;

	/// <summary>
	/// The partyline that publishes a feed: its own for a partyline feed, the hidden one
	/// for a standalone feed, none without a slot to publish on.
	/// </summary>
	public static string? LineOf(SchedulerEventFeedModel feed) =>
		feed.PartyLineKey ?? (feed.PortSlot.HasValue ? HiddenLineKey(feed.FeedKey) : null);

	/// <summary>
	/// Replaces this admin's own feeds and the event's receives with the ones listed.
	/// Other participants' feeds are left alone.
	/// </summary>
	/// <param name="canPublishNonPartyLineAudio">Whether this participant may pass a
	/// standalone feed. False when the host makes partyline publishing mandatory.</param>
	public async Task<string?> ReplaceLocal(
		SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant,
		IReadOnlyList<SchedulerFeedInputDto> feeds, IReadOnlyList<SchedulerReceiveInputDto> receives,
		bool canPublishNonPartyLineAudio,
		CancellationToken cancellationToken)
	{
		// Throws if the event has not been saved yet; every routing row is keyed by the event id.
		long eventId = schedulerEvent.Id!.Value;

		HashSet<long> eventSites = [.. await db.SchedulerEventSite
			.Where(s => s.SchedulerEventModelId == eventId)
			.Select(s => s.SchedulerSiteModelId).ToListAsync(cancellationToken)];

		//partylines this event owns. Feeds may link to these
		HashSet<string> partyLines = (await db.SchedulerEventPartyLine
			.Where(p => p.SchedulerEventModelId == eventId && !p.Hidden)
			.Select(p => p.PartyLineKey).ToListAsync(cancellationToken)).ToHashSet(StringComparer.Ordinal);

		List<SchedulerEventFeedModel> existing = await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId)
			.ToListAsync(cancellationToken);

		List<SchedulerEventFeedModel> own = [.. existing
			.Where(e => e.PublisherSchedulerParticipantModelId == localParticipant.Id)];

		// New feeds are ordered after every feed of the event, not just this participant's.
		// Existing feeds keep their index, so with orders 0, 3 and 7 the first new feed gets 8.
		int nextOrder = existing.Count == 0 ? 0 : existing.Max(f => f.OrderIndex) + 1;

		//only a local event hands out slots. A remote event takes the publisher's.
		bool assignsSlots = !schedulerEvent.IsRemoteOrigin;

		// On a remote event the set stays empty and no slot is ever taken. A standalone feed then
		// keeps whatever slot its old row held, or null.
		HashSet<int> slots = assignsSlots
			? await SlotsInUse(eventId, existing.Where(f => f.PublisherSchedulerParticipantModelId != localParticipant.Id),
				cancellationToken)
			: [];
		// Only standalone entries in the new list keep their old slots. A feed switched to a
		// partyline gives its slot up, and it can then be handed to another feed in this same
		// call.
		HashSet<int> kept = KeptSlots(own, feeds.Where(f => string.IsNullOrWhiteSpace(f.PartyLineKey)).Select(f => f.FeedKey));

		// Kept slots go into the in-use set so TakeFreeSlot cannot hand them to a new feed. Each
		// is released only by the feed that already holds it, through kept.Remove below.
		slots.UnionWith(kept);

		List<SchedulerEventFeedModel> build = [];
		HashSet<long> published = [];
		HashSet<string> listedKeys = new(StringComparer.Ordinal);

		foreach (SchedulerFeedInputDto f in feeds)
		{
			var member = await GroupMember(f.GroupId, f.ResourceId, cancellationToken);
			if (member == null)
				return $"resource {f.ResourceId} is not in group {f.GroupId}";

			var (group, resource, name) = member.Value;

			if (!eventSites.Contains(group.SchedulerSiteModelId))
				return $"group '{group.Name}' is at a site this event has not booked";

			if (!resource.CanFeed)
				return $"'{name}' cannot be published, it can only listen";

			// One resource may publish only one feed per call. The check covers this participant's
			// list only, not feeds of other participants.
			if (!published.Add(resource.Id!.Value))
				return $"'{name}' is published twice";

			string? partyLine = string.IsNullOrWhiteSpace(f.PartyLineKey) ? null : f.PartyLineKey;

			if (partyLine != null && !partyLines.Contains(partyLine))
				return $"the event has no partyline '{partyLine}'";

			if (partyLine == null && !canPublishNonPartyLineAudio)
				return $"'{name}' must be linked to an event partyline; the host does not allow this participant to publish standalone feeds";

			// An unknown or null FeedKey counts as a new feed and gets a fresh key, order and
			// slot.
			SchedulerEventFeedModel? old = f.FeedKey == null ? null : own.FirstOrDefault(e => e.FeedKey == f.FeedKey);
			if (old != null && !listedKeys.Add(old.FeedKey))
				return $"feed '{old.FeedKey}' is listed twice";

			int? slot = partyLine != null ? null : old?.PortSlot;
			if (assignsSlots && partyLine == null)
			{
				// Remove makes each kept slot reusable once.
				if (slot.HasValue && kept.Remove(slot.Value))
				{
					slot = slot.Value;
				}
				else
				{
					slot = SchedulerRouting.TakeFreeSlot(slots, schedulerEvent.ReservedPortSlots);
				}

				// Errors return before anything is written, so a rejected list leaves the stored
				// feeds and receives as they were.
				if (slot == null)
					return $"the event has used all {schedulerEvent.ReservedPortSlots} of its port slots, "
						+ $"so '{name}' cannot be published standalone";
			}

			build.Add(new SchedulerEventFeedModel()
			{
				SchedulerEventModelId = eventId,
				FeedKey = old?.FeedKey ?? SchedulerRouting.NewFeedKey(),
				PublisherSchedulerParticipantModelId = localParticipant.Id!.Value,
				Label = string.IsNullOrWhiteSpace(f.Label) ? SchedulerRouting.FeedLabel(group, name) : f.Label.Trim(),
				PartyLineKey = partyLine,
				OrderIndex = old?.OrderIndex ?? nextOrder++,
				PortSlot = slot,
				SchedulerSiteModelId = group.SchedulerSiteModelId,
				SchedulerGroupModelId = group.Id,
				SchedulerSiteResourceModelId = resource.Id
			});
		}

		//receives may bind to other participants' feeds and to the ones just built
		Dictionary<string, SchedulerEventFeedModel> held = existing
			.Where(f => f.PublisherSchedulerParticipantModelId != localParticipant.Id)
			.Concat(build)
			.ToDictionary(f => f.FeedKey, StringComparer.Ordinal);

		List<SchedulerEventReceiveModel> receiveBuild = [];
		HashSet<(string FeedKey, long Resource)> receiving = [];

		foreach (SchedulerReceiveInputDto binding in receives)
		{
			if (!held.ContainsKey(binding.FeedKey))
				return $"the event has no feed '{binding.FeedKey}'";

			var member = await GroupMember(binding.GroupId, binding.ResourceId, cancellationToken);
			if (member == null)
				return $"resource {binding.ResourceId} is not in group {binding.GroupId}";

			var (group, resource, name) = member.Value;

			if (!eventSites.Contains(group.SchedulerSiteModelId))
				return $"group '{group.Name}' is at a site this event has not booked";

			if (!resource.CanTake)
				return $"'{name}' cannot receive, it can only be published";

			// A duplicate receive of the same feed by the same resource is skipped quietly instead
			// of failing the call.
			if (!receiving.Add((binding.FeedKey, resource.Id!.Value)))
				continue;

			var row = new SchedulerEventReceiveModel()
			{
				SchedulerEventModelId = eventId, FeedKey = binding.FeedKey,
				SchedulerGroupModelId = group.Id!.Value,
				SchedulerSiteResourceModelId = resource.Id!.Value
			};

			receiveBuild.Add(row);
		}

		// Every receive of the event is replaced, including those bound to other participants'
		// feeds. The input list has to carry them all.
		db.SchedulerEventFeed.RemoveRange(own);
		db.SchedulerEventReceive.RemoveRange(await db.SchedulerEventReceive
			.Where(r => r.SchedulerEventModelId == eventId)
			.ToListAsync(cancellationToken));
		db.SchedulerEventFeed.AddRange(build);
		db.SchedulerEventReceive.AddRange(receiveBuild);
		await db.SaveChangesAsync(cancellationToken);
		return null;
	}

	/// <summary>
	/// Mirrors a peer's feed list into this event. It returns true if any row changed, and drops
	/// receives left without a feed when that happens.
	/// </summary>
	public async Task<bool> SyncRemoteFeeds(SchedulerEventModel schedulerEvent,
		SchedulerParticipantModel localParticipant,
		IReadOnlyList<SchedulerFederationFeedDto> feeds,
		Func<SchedulerFederationParticipantDto, Task<SchedulerParticipantModel>> resolvePublisher,
		CancellationToken cancellationToken)
	{
		long eventId = schedulerEvent.Id!.Value;

		List<SchedulerEventFeedModel> heldRemote = await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId
				&& f.PublisherSchedulerParticipantModelId != localParticipant.Id)
			.ToListAsync(cancellationToken);

		bool changed = false;
		List<SchedulerEventFeedModel> heldLocal = await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId
				&& f.PublisherSchedulerParticipantModelId == localParticipant.Id)
			.ToListAsync(cancellationToken);
		Dictionary<string, SchedulerEventFeedModel> heldByKey =
			heldLocal.ToDictionary(f => f.FeedKey, StringComparer.Ordinal);

		Dictionary<string, (SchedulerFederationFeedDto Feed, long PublisherId)> incoming = new(StringComparer.Ordinal);

		foreach (SchedulerFederationFeedDto feed in feeds)
		{
			// These are this admin's own feeds echoed back. Only the port slot of a standalone
			// feed is taken from the echo, because on a remote event the host assigns slots.
			if (IsSameAdmin(feed.Publisher.BaseUrl, localParticipant.BaseUrl))
			{
				if (heldByKey.TryGetValue(feed.FeedKey, out SchedulerEventFeedModel? ownFeed)
						&& ownFeed.PartyLineKey == null
						&& ownFeed.PortSlot != feed.PortSlot)
				{
					ownFeed.PortSlot = feed.PortSlot;
					changed = true;
				}
				//local feeds are already rows in SchedulerEventFeed, and remote candidates
				//that share their host URL are this admin's own feeds. Never insert another
				//copy of them.
				continue;
			}

			SchedulerParticipantModel publisher = await resolvePublisher(feed.Publisher);
			//a publisher that is new here gets its database id when saved
			if (publisher.Id == null) await db.SaveChangesAsync(cancellationToken);
			// If a key appears twice in the input, the last entry wins.
			incoming[feed.FeedKey] = (feed, publisher.Id!.Value);
		}

		foreach (SchedulerEventFeedModel held in heldRemote)
		{
			// A held remote feed missing from the incoming list has been withdrawn by its
			// publisher and is deleted.
			if (!incoming.Remove(held.FeedKey, out (SchedulerFederationFeedDto Feed, long PublisherId) fresh))
			{
				db.SchedulerEventFeed.Remove(held);
				changed = true;
				continue;
			}

			if (held.Label == fresh.Feed.Label && held.PartyLineKey == fresh.Feed.PartyLineKey
				&& held.OrderIndex == fresh.Feed.OrderIndex && held.PortSlot == fresh.Feed.PortSlot
				&& held.PublisherSchedulerParticipantModelId == fresh.PublisherId) continue;

			held.Label = fresh.Feed.Label;
			held.PartyLineKey = fresh.Feed.PartyLineKey;
			held.OrderIndex = fresh.Feed.OrderIndex;
			held.PortSlot = fresh.Feed.PortSlot;
			held.PublisherSchedulerParticipantModelId = fresh.PublisherId;
			changed = true;
		}

		foreach ((SchedulerFederationFeedDto feed, long publisherId) in incoming.Values)
		{
			db.SchedulerEventFeed.Add(new SchedulerEventFeedModel()
			{
				SchedulerEventModelId = eventId,
				FeedKey = feed.FeedKey,
				PublisherSchedulerParticipantModelId = publisherId,
				Label = feed.Label,
				PartyLineKey = feed.PartyLineKey,
				OrderIndex = feed.OrderIndex,
				PortSlot = feed.PortSlot
			});
			changed = true;
		}

		// This always saves, even when nothing changed, because slot updates to own feeds are
		// already tracked on their rows.
		await db.SaveChangesAsync(cancellationToken);
		if (changed) await DropOrphanedReceives(eventId, cancellationToken);
		return changed;
	}

	/// <summary>
	/// Replaces one federated participant's feeds with the ones it sent. It returns an error and
	/// writes nothing if any entry is rejected. Changed is false when nothing differs.
	/// </summary>
	public async Task<(string? Error, bool Changed)> ReplaceFeedsOf(SchedulerEventModel schedulerEvent, SchedulerEventParticipantModel eventParticipant,
		IReadOnlyList<SchedulerFederationFeedDto> feeds,
		CancellationToken cancellationToken)
	{
		long eventId = schedulerEvent.Id!.Value;
		long publisherId = eventParticipant.SchedulerParticipantModelId;

		HashSet<string> partyLines = (await db.SchedulerEventPartyLine
			.Where(p => p.SchedulerEventModelId == eventId && !p.Hidden)
			.Select(p => p.PartyLineKey).ToListAsync(cancellationToken)).ToHashSet(StringComparer.Ordinal);

		List<SchedulerEventFeedModel> existing = await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId)
			.ToListAsync(cancellationToken);

		HashSet<string> seenKeys = new(StringComparer.Ordinal);
		foreach (SchedulerFederationFeedDto f in feeds)
		{
			if (f.PartyLineKey != null && !partyLines.Contains(f.PartyLineKey))
				return ($"the event has no partyline '{f.PartyLineKey}'", false);

			if (f.PartyLineKey == null && !eventParticipant.CanPublishNonPartyLineAudio)
				return ($"'{f.Label}' is not linked to a partyline, and this participant may only publish partyline feeds", false);

			// A feed key has to be unique across the event. A peer may not take over a key held by
			// another publisher.
			if (existing.Any(e => e.FeedKey == f.FeedKey && e.PublisherSchedulerParticipantModelId != publisherId))
				return ($"feed key '{f.FeedKey}' is already used by another participant", false);

			// The length check comes after the lookups above, so an empty key can still reach the
			// partyline and key checks first.
			int length = f.FeedKey.Length;
			if (length == 0 || length > SchedulerRouting.MaxFeedKeyLength)
				return ($"feed key '{f.FeedKey}' must be 1 to {SchedulerRouting.MaxFeedKeyLength} characters", false);

			if (!seenKeys.Add(f.FeedKey))
				return ($"feed key '{f.FeedKey}' is listed twice", false);
		}

		List<SchedulerEventFeedModel> own = [.. existing.Where(f => f.PublisherSchedulerParticipantModelId == publisherId)];

		// Only key, label and partyline are compared, so a list that differs only in order or
		// slots counts as unchanged and is not rebuilt.
		if (Fingerprint(own.Select(f => (f.FeedKey, f.Label, f.PartyLineKey))) == Fingerprint(feeds.Select(f => (f.FeedKey, f.Label, f.PartyLineKey))))
			return (null, false);

		int nextOrder = existing.Count == 0 ? 0 : existing.Max(f => f.OrderIndex) + 1;
		Dictionary<string, SchedulerEventFeedModel> ownByKey = own.ToDictionary(f => f.FeedKey, StringComparer.Ordinal);

		// Unlike ReplaceLocal this always assigns slots, since here this admin is the host that
		// hands them out.
		HashSet<int> slots = await SlotsInUse(eventId, existing.Where(f => f.PublisherSchedulerParticipantModelId != publisherId), cancellationToken);
		HashSet<int> kept = KeptSlots(own, feeds.Where(f => f.PartyLineKey == null).Select(f => f.FeedKey));

		slots.UnionWith(kept);

		List<SchedulerEventFeedModel> build = [];

		foreach (SchedulerFederationFeedDto f in feeds)
		{
			ownByKey.TryGetValue(f.FeedKey, out SchedulerEventFeedModel? old);

			int? slot = null;
			if (f.PartyLineKey == null)
			{
				int? reused = old?.PortSlot;
				if (reused.HasValue && kept.Remove(reused.Value))
				{
					slot = reused.Value;
				}
				else
				{
					slot = SchedulerRouting.TakeFreeSlot(slots, schedulerEvent.ReservedPortSlots);
				}

				if (slot == null)
					return ($"the event has used all {schedulerEvent.ReservedPortSlots} of its port slots, "
						+ $"so '{f.Label}' cannot be published standalone", false);
			}

			build.Add(new SchedulerEventFeedModel()
			{
				SchedulerEventModelId = eventId,
				FeedKey = f.FeedKey,
				PublisherSchedulerParticipantModelId = publisherId,
				Label = f.Label,
				PartyLineKey = f.PartyLineKey,
				OrderIndex = old?.OrderIndex ?? nextOrder++,
				PortSlot = slot
			});
		}

		// Slots of dropped standalone feeds become free on save. The hidden lines of those feeds
		// go later, in EnsureHiddenLines.
		db.SchedulerEventFeed.RemoveRange(own);
		db.SchedulerEventFeed.AddRange(build);

		await db.SaveChangesAsync(cancellationToken);
		await DropOrphanedReceives(eventId, cancellationToken);

		return (null, true);
	}

	public async Task<bool> RemoveFeedsOf(long eventId, long participantId, CancellationToken cancellationToken)
	{
		List<SchedulerEventFeedModel> own = await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId && f.PublisherSchedulerParticipantModelId == participantId)
			.ToListAsync(cancellationToken);

		// With nothing to remove, receives are left untouched and nothing is saved.
		if (own.Count == 0) return false;

		db.SchedulerEventFeed.RemoveRange(own);
		await db.SaveChangesAsync(cancellationToken);
		await DropOrphanedReceives(eventId, cancellationToken);
		return true;
	}

	/// <summary>
	/// This event's feeds in the form they are sent to peers, each with its publisher.
	/// This admin's own feeds coming back in that form are recognized by
	/// <see cref="SyncRemoteFeeds"/>.
	/// </summary>
	public async Task<List<SchedulerFederationFeedDto>> FederatedFeeds(long eventId, CancellationToken cancellationToken)
	{
		return await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId).OrderBy(f => f.OrderIndex)
			.Join(db.SchedulerParticipant, f => (long?)f.PublisherSchedulerParticipantModelId, p => p.Id,
				(f, p) => new SchedulerFederationFeedDto()
				{
					FeedKey = f.FeedKey, Label = f.Label, PartyLineKey = f.PartyLineKey,
					OrderIndex = f.OrderIndex, PortSlot = f.PortSlot,
					Publisher = new SchedulerFederationParticipantDto() { Name = p.Name, Abbreviation = p.Abbreviation, BaseUrl = p.BaseUrl ?? string.Empty }
				})
			.ToListAsync(cancellationToken);
	}

	/// <summary>
	/// Brings the event's bindings in step with its feeds and receives, for the cores
	/// carrying it.
	/// 
	/// <paramref name="callerPushes"/> is whether the caller renders its own pushes. Such a
	/// caller leaves the cores' push state alone; for everyone else the changed cores are
	/// marked to have their config sent again.
	/// </summary>
	/// <returns>The cores that carry a changed set.</returns>
	public async Task<HashSet<long>> RebuildBindings(SchedulerEventModel schedulerEvent,
		bool callerPushes, CancellationToken cancellationToken)
	{
		long eventId = schedulerEvent.Id!.Value;
		HashSet<long> changedCores = [];

		// Cores with no instance cannot carry bindings and are left out entirely.
		List<SchedulerEventCoreModel> cores = await db.SchedulerEventCore
			.Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
			.ToListAsync(cancellationToken);

		//make sure every standalone feed has its hidden partyline before the bindings are read
		if (await EnsureHiddenLines(eventId, cancellationToken)) changedCores.UnionWith(cores.Select(c => c.Id!.Value));

		Dictionary<long, long?> siteInstances = await db.SchedulerSite
			.ToDictionaryAsync(s => s.Id!.Value, s => s.AtherInstanceModelId, cancellationToken);

		// Only resources that some feed or receive of this event refers to are loaded. Every key
		// in wanted comes from this map, which the lookup at the pairing step relies on.
		Dictionary<long, SchedulerSiteResourceModel> resources = await db.SchedulerSiteResource
			.Where(r => db.SchedulerEventFeed.Any(f => f.SchedulerEventModelId == eventId
				&& f.SchedulerSiteResourceModelId == r.Id) || db.SchedulerEventReceive.Any(x => x.SchedulerEventModelId == eventId
				&& x.SchedulerSiteResourceModelId == r.Id))
			.ToDictionaryAsync(r => r.Id!.Value, cancellationToken);

		List<SchedulerEventFeedModel> feeds = await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId)
			.ToListAsync(cancellationToken);

		Dictionary<string, SchedulerEventFeedModel> feedsByKey =
			feeds.ToDictionary(f => f.FeedKey, StringComparer.Ordinal);

		List<SchedulerEventReceiveModel> receives = await db.SchedulerEventReceive
			.Where(r => r.SchedulerEventModelId == eventId)
			.ToListAsync(cancellationToken);

		//several members of possibly several groups may hold one binding
		Dictionary<(long Core, string Line, long Resource), (bool Inbound, bool Outbound, SortedSet<string> Keys)> wanted = new();

		SchedulerEventCoreModel? CoreAt(SchedulerSiteResourceModel resource)
		{
			if (!siteInstances.TryGetValue(resource.SchedulerSiteModelId, out long? instanceId) || !instanceId.HasValue)
				return null;

			// A site whose instance carries no core of this event gets no bindings.
			return cores.FirstOrDefault(c => c.AtherInstanceModelId == instanceId);
		}

		void WantTap(SchedulerEventCoreModel core, string partyLineKey, long resourceId, bool inbound, bool outbound, long? groupId)
		{
			(long Core, string Line, long Resource) key = (core.Id!.Value, partyLineKey, resourceId);

			if (!wanted.TryGetValue(key, out (bool Inbound, bool Outbound, SortedSet<string> Keys) holds))
				holds = (false, false, new SortedSet<string>(StringComparer.Ordinal));

			if (groupId is long group)
				holds.Keys.Add(SchedulerRouting.ExclusionKeyOf(group));

			wanted[key] = (holds.Inbound | inbound, holds.Outbound | outbound, holds.Keys);
		}

		foreach (SchedulerEventFeedModel feed in feeds)
		{
			string? line = LineOf(feed);
			// Remote mirror feeds have no site resource, so they produce no tap here. Their lines
			// are reached only through local receives.
			if (line == null || feed.SchedulerSiteResourceModelId is not { } feeder
				|| !resources.TryGetValue(feeder, out SchedulerSiteResourceModel? feederResource))
				continue;

			SchedulerEventCoreModel? core = CoreAt(feederResource);
			if (core == null) continue;

			// The feeder always sends into its line. It also listens only on a real partyline and
			// only if it can take audio; a hidden line carries the feed one way.
			WantTap(core, line, feeder, inbound: true,
				outbound: feed.PartyLineKey != null && feederResource.CanTake,
				groupId: feed.SchedulerGroupModelId);
		}

		foreach (SchedulerEventReceiveModel recv in receives)
		{
			if (!feedsByKey.TryGetValue(recv.FeedKey, out SchedulerEventFeedModel? feed)) continue;

			string? line = LineOf(feed);
			if (line == null || !resources.TryGetValue(recv.SchedulerSiteResourceModelId, out SchedulerSiteResourceModel? receiver))
				continue;

			SchedulerEventCoreModel? core = CoreAt(receiver);
			if (core == null) continue;

			WantTap(core, line, receiver.Id!.Value, inbound: false, outbound: true,
				groupId: recv.SchedulerGroupModelId);
		}

		Dictionary<long, long?> siteAncs = await db.SchedulerSite
			.ToDictionaryAsync(s => s.Id!.Value, s => s.AtherInstanceAudioNetworkConfigurationModelId, cancellationToken);
		// Pairing keys are loaded only for the network configurations of the sites these resources
		// belong to.
		SchedulerPairing pairing = await SchedulerPairing.LoadAsync(db,
			resources.Values.Select(r => siteAncs.GetValueOrDefault(r.SchedulerSiteModelId))
				.OfType<long>(), cancellationToken);

		foreach (var (key, value) in wanted)
		{
			SchedulerSiteResourceModel resource = resources[key.Resource];
			value.Keys.UnionWith(pairing.KeysFor(resource, siteAncs.GetValueOrDefault(resource.SchedulerSiteModelId)));
		}

		List<long> coreIds = cores.Select(c => c.Id!.Value).ToList();

		List<SchedulerEventResourceBindingModel> existing = await db.SchedulerEventResourceBinding
			.Where(b => coreIds.Contains(b.SchedulerEventCoreModelId))
			.ToListAsync(cancellationToken);

		foreach (SchedulerEventResourceBindingModel row in existing)
		{
			(long Core, string Line, long Resource) key = (row.SchedulerEventCoreModelId,
				row.PartyLineKey, row.SchedulerSiteResourceModelId);

			// Removing matched keys leaves in wanted only the bindings that have no row yet, which
			// the loop below inserts.
			bool kept = wanted.Remove(key, out (bool Inbound, bool Outbound, SortedSet<string> Keys) holds);
			string keys = kept ? SchedulerRouting.JoinExclusionKeys(holds.Keys) : string.Empty;

			// Keys are compared as sorted, joined strings, so the order in which the sets were
			// filled cannot cause a false change.
			if (kept && holds.Inbound == row.Inbound && holds.Outbound == row.Outbound && keys == row.ExclusionKeys)
				continue;

			if (kept)
			{
				row.Inbound = holds.Inbound;
				row.Outbound = holds.Outbound;
				row.ExclusionKeys = keys;
			}
			else
			{
				db.SchedulerEventResourceBinding.Remove(row);
			}
			changedCores.Add(row.SchedulerEventCoreModelId);
		}

		foreach (var (key, value) in wanted)
		{
			db.SchedulerEventResourceBinding.Add(new SchedulerEventResourceBindingModel()
			{
				SchedulerEventCoreModelId = key.Core, SchedulerSiteResourceModelId = key.Resource,
				PartyLineKey = key.Line, Inbound = value.Inbound, Outbound = value.Outbound,
				ExclusionKeys = SchedulerRouting.JoinExclusionKeys(value.Keys)
			});
			changedCores.Add(key.Core);
		}

		//a peer that renders its own pushes reconciles them itself. Everyone else is owed the mark
		if (!callerPushes)
		{
			// Only cores that are up to date are marked. A core already waiting on some other push
			// state keeps it.
			foreach (SchedulerEventCoreModel core in cores.Where(c => changedCores.Contains(c.Id!.Value) && c.PushState == SchedulerCorePushState.Prepared))
				core.PushState = SchedulerCorePushState.Pending;
		}

		await db.SaveChangesAsync(cancellationToken);
		return changedCores;
	}

	/// <summary>
	/// Gives every standalone feed that has a port slot a hidden partyline, so any core
	/// can carry it, and removes hidden partylines, with their bindings, whose feed is gone
	/// or has moved to another slot.
	/// </summary>
	public async Task<bool> EnsureHiddenLines(long eventId, CancellationToken cancellationToken)
	{
		Dictionary<string, SchedulerEventFeedModel> standalone = (await db.SchedulerEventFeed
			.Where(f => f.SchedulerEventModelId == eventId && f.PartyLineKey == null && f.PortSlot != null)
			.ToListAsync(cancellationToken))
			.ToDictionary(f => SchedulerRouting.HiddenLineKey(f.FeedKey), StringComparer.Ordinal);

		List<SchedulerEventPartyLineModel> hidden = await db.SchedulerEventPartyLine
			.Where(p => p.SchedulerEventModelId == eventId && p.Hidden)
			.ToListAsync(cancellationToken);

		bool changed = false;
		HashSet<string> shownInPanel = new(StringComparer.Ordinal);

		foreach (SchedulerEventPartyLineModel line in hidden)
		{
			// The panel flag is remembered before deletion, so a line rebuilt for a moved slot
			// keeps its visibility.
			if (line.ShowInPanel)
				shownInPanel.Add(line.PartyLineKey);

			// Remove leaves the unmatched standalone feeds for creation below. A match with a
			// different slot falls through, so the old line is deleted and made anew.
			if (standalone.Remove(line.PartyLineKey, out SchedulerEventFeedModel? feed) && line.PortSlot == feed.PortSlot)
			{
				if (line.Label != feed.Label || line.OrderIndex != SchedulerRouting.HiddenOrderIndex(feed))
				{
					line.Label = feed.Label;
					line.OrderIndex = SchedulerRouting.HiddenOrderIndex(feed);
					changed = true;
				}
				continue;
			}

			//a feed that moved slot gets its line made anew
			if (feed != null)
				standalone[line.PartyLineKey] = feed;

			List<SchedulerEventResourceBindingModel> orphanBindings = await db.SchedulerEventResourceBinding
				.Where(b => b.PartyLineKey == line.PartyLineKey
					&& db.SchedulerEventCore.Any(c => c.Id == b.SchedulerEventCoreModelId && c.SchedulerEventModelId == eventId))
				.ToListAsync(cancellationToken);
			db.SchedulerEventResourceBinding.RemoveRange(orphanBindings);
			db.SchedulerEventPartyLine.Remove(line);
			changed = true;
		}

		// Deletions are saved before the new lines are added, because a rebuilt line reuses the
		// same key as the one it replaces.
		if (changed)
			await db.SaveChangesAsync(cancellationToken);

		foreach (var (key, feed) in standalone)
		{
			db.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel()
			{
				SchedulerEventModelId = eventId,
				PartyLineKey = key,
				Label = feed.Label,
				OrderIndex = SchedulerRouting.HiddenOrderIndex(feed),
				PortSlot = feed.PortSlot!.Value, Hidden = true,
				ShowInPanel = shownInPanel.Contains(key),
				SourceFeedKey = feed.FeedKey,
			});
			changed = true;
		}

		if (changed)
			await db.SaveChangesAsync(cancellationToken);

		return changed;
	}

	private async Task<HashSet<int>> SlotsInUse(long eventId,
		IEnumerable<SchedulerEventFeedModel> feeds, CancellationToken cancellationToken)
	{
		// Hidden lines are left out; standalone feed slots come from the feeds passed in, so the
		// caller's own feeds do not block their own slots.
		HashSet<int> used = [.. await db.SchedulerEventPartyLine
			.Where(p => p.SchedulerEventModelId == eventId && !p.Hidden)
			.Select(p => p.PortSlot).ToListAsync(cancellationToken)];

		used.UnionWith(feeds.Where(f => f.PartyLineKey == null && f.PortSlot.HasValue)
			.Select(f => f.PortSlot!.Value));
		return used;
	}

	/// <summary>
	/// Slots held by the listed standalone feeds, which they keep across an edit.
	/// </summary>
	private static HashSet<int> KeptSlots(IEnumerable<SchedulerEventFeedModel> held, IEnumerable<string> standaloneKeys)
	{
		// OfType drops null keys, which stand for new feeds that hold no slot yet.
		HashSet<string> keys = [.. standaloneKeys.OfType<string>()];

		return [.. held
			.Where(f => f.PartyLineKey == null && f.PortSlot != null && keys.Contains(f.FeedKey))
			.Select(f => f.PortSlot!.Value)];
	}

	/// <summary>
	/// The lowest port slot of the event that no visible party line and no standalone feed holds.
	/// </summary>
	public async Task<int?> FreePartyLineSlot(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken) =>
		TakeFreeSlot(await SlotsInUse(schedulerEvent.Id!.Value,
			await db.SchedulerEventFeed.Where(f => f.SchedulerEventModelId == schedulerEvent.Id).ToListAsync(cancellationToken),
			cancellationToken), schedulerEvent.ReservedPortSlots);

	private static int? TakeFreeSlot(HashSet<int> slotsInUse, int reservedSlots)
	{
		//the lowest free slot below the reservation
		for (int slot = 0; slot < reservedSlots; slot++)
		{
			// Add both tests and claims the slot. With reservedSlots 3 and slots 0 and 2 in use,
			// this returns 1 and marks it used; zero or less always gives null.
			if (slotsInUse.Add(slot))
				return slot;
		}

		return null;
	}

	/// <summary>
	/// The group id is formatted as text, for example group 42 gives "grp-42". No key may contain a
	/// comma, since the list is comma-joined.
	/// </summary>
	public static string ExclusionKeyOf(long groupId) => $"grp-{groupId}";

	public static string JoinExclusionKeys(IEnumerable<string> keys) =>
		string.Join(',', keys.Distinct(StringComparer.Ordinal).OrderBy(k => k, StringComparer.Ordinal));

	public static IReadOnlyList<string> SplitExclusionKeys(string keys) =>
		string.IsNullOrEmpty(keys) ? [] : keys.Split(',', StringSplitOptions.RemoveEmptyEntries);

	/// <summary>
	/// Default label for a feed: the group's prefix and the resource's name, or the
	/// resource's name alone when the group has no prefix.
	/// </summary>
	public static string FeedLabel(SchedulerGroupModel group, string resourceName) =>
		!string.IsNullOrWhiteSpace(group.Prefix) ? group.Prefix.Trim() + "-" + resourceName : resourceName;

	/// <returns>The group and resource a site feed-resource is a member of, with its name,
	/// or null if it's no longer in one, in which case it is neither listened to nor
	/// published.</returns>
	private async Task<(SchedulerGroupModel Group, SchedulerSiteResourceModel Resource, string Name)?> GroupMember(
		long groupId, long resourceId, CancellationToken cancellationToken)
	{
		var row = await db.SchedulerGroupResource
			.Where(m => m.SchedulerGroupModelId == groupId && m.SchedulerSiteResourceModelId == resourceId)
			.Select(m => new { m.Group, m.Resource })
			.FirstOrDefaultAsync(cancellationToken);

		// A membership whose group or resource no longer loads counts as not a member.
		if (row?.Group == null || row.Resource == null) return null;

		return (row.Group, row.Resource, await SchedulerResourceNames.Of(db, row.Resource, cancellationToken));
	}


	/// <summary>
	/// Removes the event's receives whose feed no longer exists.
	/// </summary>
	private async Task DropOrphanedReceives(long eventId, CancellationToken cancellationToken)
	{
		db.SchedulerEventReceive.RemoveRange(await db.SchedulerEventReceive
			.Where(r => r.SchedulerEventModelId == eventId
				&& !db.SchedulerEventFeed.Any(f => f.SchedulerEventModelId == eventId && f.FeedKey == r.FeedKey))
			.ToListAsync(cancellationToken));
		await db.SaveChangesAsync(cancellationToken);
	}

	/// <summary>
	/// Whether two addresses name the same admin, ignoring the trailing slash and case.
	/// The local participant's own feeds arrive in someone else's federation document under
	/// that participant's name and number, so only the address says who publishes them.
	/// </summary>
	public static bool IsSameAdmin(string? a, string? b) =>
		!string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b)
		&& string.Equals(a.Trim().TrimEnd('/'), b.Trim().TrimEnd('/'), StringComparison.OrdinalIgnoreCase);

	private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	/// <summary>
	/// The offset places hidden lines after the visible ones when sorted by order. A feed at order
	/// 5 gives 100005, provided visible lines stay below that.
	/// </summary>
	private static int HiddenOrderIndex(SchedulerEventFeedModel feed) => 100000 + feed.OrderIndex;

	/// <summary>
	/// Rows are sorted by key first, so the same set in another order gives the same fingerprint.
	/// </summary>
	internal static string Fingerprint(IEnumerable<(string FeedKey, string Label, string? PartyLineKey)> rows) =>
		string.Join(";", rows.OrderBy(r => r.FeedKey, StringComparer.Ordinal)
			.Select(r => $"{r.FeedKey}|{r.Label}|{r.PartyLineKey}"));
}
