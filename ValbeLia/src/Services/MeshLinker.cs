using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

///<summary>One Panel-user row's identity link on a single core: the PanelUserId, display columns and Tags, with the cluster or junction the link belongs to.</summary>
public sealed record MeshPanelLink(
	Guid PanelUserId,
	string Username,
	string DisplayName,
	string Tags,
	long? ClusterId,
	long? JunctionId
);

///<summary>One core's panel-capable sessions tagged with the core that reported them, plus that core's id and name; Sessions is null when the core could not be reached.</summary>
public sealed record MeshCoreSessions(
	long JunctionId,
	string CoreName,
	long InstanceId,
	IReadOnlyList<WebPanelSession>? Sessions
);

///<summary>Merges per-core Panel-user identities with session answers into one mesh-wide panel-user list, grouped by PanelUserId so the same person on several cores reads as one row, with an unreachable core named rather than silently dropped.</summary>
public static class MeshPanelUsers
{
	public static MeshPanelUsersDto Merge(IEnumerable<MeshPanelLink> links, IReadOnlyList<MeshCoreSessions> cores)
	{
		// Cores with null Sessions contribute nothing here and appear only in UnreachableCores.
		var sessions = cores
			.Where(c => c.Sessions != null)
			.SelectMany(c => c.Sessions!.Select(session => (Core: c, Session: session)))
			.ToList();

		// Grouping first keeps ToDictionary from throwing when two cores share a JunctionId; the
		// first core's name wins.
		var coreNames = cores
			.GroupBy(c => c.JunctionId)
			.ToDictionary(g => g.Key, g => g.First().CoreName);

		return new MeshPanelUsersDto
		{
			Users = links
				.GroupBy(l => l.PanelUserId)
				.Select(g =>
				{
					// Username, DisplayName and Tags come from the group's first link; other links
					// only add cluster and core names.
					var first = g.First();
					// Sessions match on the first link's Username against WebUserId, ordinal and
					// case-sensitive, not on PanelUserId, so a name differing only in case never
					// counts as online.
					var own = sessions.Where(x => string.Equals(x.Session.WebUserId, first.Username, StringComparison.Ordinal))
						.Select(x => new MeshPanelSessionDto
						{
							InstanceId = x.Core.InstanceId,
							CoreName = x.Core.CoreName,
							JunctionId = x.Core.JunctionId,
							ConnectionId = x.Session.ConnectionId,
							TalkSessionId = x.Session.TalkSessionId,
							ListenSessionId = x.Session.ListenSessionId,
							RoleId = x.Session.RoleId,
							Relayed = x.Session.Relayed,
							RelayProtocol = x.Session.RelayProtocol,
							RoundTripMs = x.Session.HasRoundTripMs ? x.Session.RoundTripMs : null,
							Media = x.Session.MediaDto()
						})
						.OrderBy(x => x.CoreName, StringComparer.CurrentCultureIgnoreCase)
						.ThenBy(x => x.ConnectionId)
						.ToList();

					// Junctions missing from cores yield no name and are dropped from
					// LocalCoreNames.
					return new MeshPanelUserDto
					{
						PanelUserId = g.Key,
						Username = first.Username,
						DisplayName = first.DisplayName,
						Tags = Seeding.WebPanelKeyTags.Parse(first.Tags),
						IsGlobal = g.Any(l => l.ClusterId.HasValue),
						ClusterIds = g.Where(l => l.ClusterId.HasValue).Select(l => l.ClusterId!.Value).Distinct().ToList(),
						LocalCoreNames = g.Where(l => l.JunctionId.HasValue)
							.Select(l => coreNames.GetValueOrDefault(l.JunctionId!.Value))
							.Where(n => n != null)
							.Select(n => n!)
							.Distinct()
							.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)
							.ToList(),
						Online = own.Count > 0,
						Sessions = own
					};
				})
				.OrderBy(u => string.IsNullOrWhiteSpace(u.DisplayName) ? u.Username : u.DisplayName, StringComparer.CurrentCultureIgnoreCase)
				.ToList(),
			UnreachableCores = cores.Where(c => c.Sessions == null).Select(c => c.CoreName).ToList()
		};
	}
}
