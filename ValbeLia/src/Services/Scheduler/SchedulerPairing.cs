using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Scheduler;

public sealed class SchedulerPairing
{
	private readonly Dictionary<long, HashSet<long>> duplexSessionsByAnc;

	private readonly List<Association> associations;

	private SchedulerPairing(
		Dictionary<long, HashSet<long>> duplexSessionsByAnc,
		List<Association> associations)
	{
		this.duplexSessionsByAnc = duplexSessionsByAnc;
		this.associations = associations;
	}

	/// <summary>
	/// Loads the duplex atlas and the party-line associations relevant to the
	/// selected instances, in two queries.
	/// </summary>
	public static async Task<SchedulerPairing> LoadAsync(
		AppDbContext context,
		IEnumerable<long> ancIds,
		CancellationToken cancellationToken)
	{
		// Duplicate ids are removed before building the IN lists; an empty set skips both queries.
		var ids = ancIds.Distinct().ToList();
		if (ids.Count == 0)
		{
			return new SchedulerPairing(
				new Dictionary<long, HashSet<long>>(), []);
		}

		var duplexes = await context.DuplexStream
			.Where(d => ids.Contains(
				d.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(d => new
			{
				d.AtherInstanceAudioNetworkConfigurationModelId,
				d.SessionId
			})
			.ToListAsync(cancellationToken);

		// Per instance, the set of sessions that are duplex; lookups are by instance, then
		// session.
		var duplexSessionsByAnc = duplexes
			.GroupBy(d => d.AtherInstanceAudioNetworkConfigurationModelId)
			.ToDictionary(
				g => g.Key,
				g => g.Select(d => d.SessionId).ToHashSet());

		// Associations missing either end are dropped in the query, which is what makes the
		// null-forgiving accesses below safe to evaluate.
		var rows = await context.PartyLineChannelAssociation
			.Where(a => a.TalkAudioEntityModelId != null
				&& a.ListenAudioEntityModelId != null
				&& ids.Contains(
					a.PartyLine.AtherInstanceAudioNetworkConfigurationModelId!.Value))
			.Select(a => new
			{
				Id = a.Id!.Value,
				AncId = a.PartyLine.AtherInstanceAudioNetworkConfigurationModelId!.Value,
				PartyLineLabel = a.PartyLine.Label,
				TalkType = a.TalkAudioEntity!.EntityType,
				TalkSession = a.TalkAudioEntity.SessionId,
				TalkChannel = a.TalkAudioEntity.ChannelIndex,
				ListenType = a.ListenAudioEntity!.EntityType,
				ListenSession = a.ListenAudioEntity.SessionId,
				ListenChannel = a.ListenAudioEntity.ChannelIndex
			})
			.ToListAsync(cancellationToken);

		var associations = rows
			.Select(r => new Association(
				r.Id,
				r.AncId,
				r.PartyLineLabel,
				new Channel(r.TalkType, r.TalkSession, (int)r.TalkChannel),
				new Channel(r.ListenType, r.ListenSession, (int)r.ListenChannel)))
			.ToList();

		return new SchedulerPairing(duplexSessionsByAnc, associations);
	}

	/// <summary>
	/// A Server expands to its two streams: the inbound side to the server
	/// stream and the outbound side to the client stream. Any other type is
	/// returned unchanged.
	/// </summary>
	public static IEnumerable<(EntityType EntityType, bool Inbound, bool Outbound)>
		ExpandDuplex(EntityType entityType, bool inbound, bool outbound)
	{
		if (entityType != EntityType.DuplexStream)
		{
			yield return (entityType, inbound, outbound);
			yield break;
		}

		// Inbound and outbound each yield at most one stream, so both false yields nothing.
		if (inbound)
		{
			yield return (EntityType.InboundChannel, true, false);
		}

		if (outbound)
		{
			yield return (EntityType.OutboundChannel, false, true);
		}
	}

	/// <summary>
	/// Keys are namespaced so that a manual pair is never mistaken for an
	/// automatic one, nor the other way round.
	/// </summary>
	public static string DuplexKey(long sessionId, int channelIndex)
		=> "pair-dx-" + sessionId + "-" + channelIndex;

	/// <summary>
	/// Ids are unique per association, so the key needs no instance part.
	/// </summary>
	public static string AssociationKey(long associationId)
		=> "pair-as-" + associationId;

	/// <summary>
	/// Ordered pair: A←B and B←A are the same pairing.
	/// </summary>
	public static string ManualKey(long resourceId, long partnerId)
		=> "pair-m-" + Math.Min(resourceId, partnerId) + "-"
			+ Math.Max(resourceId, partnerId);

	/// <summary>
	/// False when the instance is null or has no duplex sessions.
	/// </summary>
	public bool IsDuplexSession(long? ancId, long sessionId)
		=> ancId is { } anc
			&& duplexSessionsByAnc.TryGetValue(anc, out var sessions)
			&& sessions.Contains(sessionId);

	/// <summary>
	/// Every key this resource contributes, given its instance.
	/// </summary>
	public IEnumerable<string> KeysFor(
		Models.Scheduler.SchedulerSiteResourceModel resource,
		long? ancId)
	{
		// Ordinal sorted set keeps keys unique and their order stable across runs and cultures.
		var keys = new SortedSet<string>(StringComparer.Ordinal);

		// A manual key needs both ids; a resource not yet saved contributes none.
		if (resource.PartnerResourceId is { } partner
			&& resource.Id is { } id)
		{
			keys.Add(ManualKey(id, partner));
		}

		// Without an instance no duplex or association can apply, so only the manual key is
		// returned.
		if (ancId is not { } anc)
		{
			return keys;
		}

		// A Server is keyed by its own session and channel, so it shares the duplex key with its
		// two stream resources of the same session and channel.
		if ((resource.EntityType == EntityType.OutboundChannel
				|| resource.EntityType == EntityType.InboundChannel
				|| resource.EntityType == EntityType.DuplexStream)
			&& IsDuplexSession(anc, resource.SessionId))
		{
			keys.Add(DuplexKey(resource.SessionId, resource.ChannelIndex));
		}

		// A Server matches associations on either of its streams, giving it the union of both
		// streams' association keys.
		foreach (var channel in ChannelsOf(
			resource.EntityType, resource.SessionId, resource.ChannelIndex))
		{
			foreach (var association in associations.Where(
				a => a.AncId == anc
					&& (a.Talk == channel || a.Listen == channel)))
			{
				keys.Add(AssociationKey(association.Id));
			}
		}

		return keys;
	}

	/// <summary>
	/// The automatic relations of one resource, as the counterpart it has in
	/// each of them — for per-line labels.
	/// </summary>
	public IReadOnlyList<SchedulerPartner> AutomaticPartners(
		EntityType entityType,
		long sessionId,
		int channelIndex,
		long? ancId)
	{
		var result = new List<SchedulerPartner>();

		if (ancId is not { } anc)
		{
			return result;
		}

		// Only the two stream halves get a duplex partner here; a plain Server already stands for
		// both halves, so it has no separate counterpart.
		if (entityType is EntityType.OutboundChannel
			or EntityType.InboundChannel
			&& IsDuplexSession(anc, sessionId))
		{
			var other = entityType == EntityType.InboundChannel
				? EntityType.OutboundChannel
				: EntityType.InboundChannel;

			result.Add(new SchedulerPartner(
				other, sessionId, channelIndex,
				SchedulerPairSource.DuplexStream, null));
		}

		var own = ChannelsOf(entityType, sessionId, channelIndex).ToHashSet();

		foreach (var association in associations.Where(a => a.AncId == anc))
		{
			// A channel counts as the talk side before the listen side; if the association's other
			// end is also one of this resource's own channels (a Server covering both streams), it
			// is skipped so a resource never lists itself as a partner.
			var counterpart = own.Contains(association.Talk)
				? association.Listen
				: own.Contains(association.Listen)
					? association.Talk
					: default(Channel?);

			if (counterpart is not { } candidate || own.Contains(candidate))
			{
				continue;
			}

			var partnerResource = candidate.EntityType;

			result.Add(new SchedulerPartner(
				partnerResource,
				candidate.SessionId,
				candidate.ChannelIndex,
				SchedulerPairSource.PartyLine,
				association.PartyLineLabel));
		}

		// One resource can reach the same counterpart through several channels or duplicate
		// association rows; entries differing only in that way collapse to one.
		return result
			.DistinctBy(p => (p.EntityType, p.SessionId, p.ChannelIndex,
				p.Source, p.PartyLineLabel))
			.ToList();
	}

	/// <summary>
	/// The channels a resource stands for: a Server stands for both its
	/// server stream and its client stream, any other resource for itself.
	/// </summary>
	private static IEnumerable<Channel> ChannelsOf(
		EntityType entityType,
		long sessionId,
		int channelIndex)
	{
		if (entityType == EntityType.DuplexStream)
		{
			yield return new Channel(
				EntityType.InboundChannel, sessionId, channelIndex);
			yield return new Channel(
				EntityType.OutboundChannel, sessionId, channelIndex);

			yield break;
		}

		yield return new Channel(entityType, sessionId, channelIndex);
	}

	/// <summary>
	/// Value equality lets talk and listen ends be compared with == and stored in hash sets.
	/// </summary>
	private readonly record struct Channel(
		EntityType EntityType,
		long SessionId,
		int ChannelIndex);

	private sealed record Association(
		long Id,
		long AncId,
		string PartyLineLabel,
		Channel Talk,
		Channel Listen);
}
