/*
 * Projects scheduler database rows into the DTOs the scheduler API returns: resource bindings with
 * their attach state, per-event summaries, invite responses and event cores. The builders do no
 * queries of their own. They read only the lists and lookup dictionaries passed in, so callers
 * must load every related row and build the name, label and version maps beforehand, using helpers
 * such as ParticipantNames, AdminVersionsOf and LabelsOfBindings. Local and remote rows are
 * handled differently: local cores get their version from the instance manager, while remote ones
 * keep the stored value. PortRangeViolations returns the cores whose PortBase lies outside the
 * inclusive configured range.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
	/// <summary>
	/// Builds one DTO per owned binding row. Site, resource and party-line details come from the
	/// tuple, and the attach outcome comes from attachStates, keyed as
	/// "coreId|partyLineKey|resourceKey".
	/// </summary>
	public static List<SchedulerEventBindingDto> BuildEventBindingDtos(List<(SchedulerEventResourceBindingModel Binding, SchedulerEventCoreModel Core, SchedulerSiteResourceModel Resource, SchedulerSiteModel Site)> ownedRows,
		long eventId, string eventGuid, Dictionary<long, string> resourceNames,
		Dictionary<string, string> partyLineLabels,
		Dictionary<string, (string State, string Message)> attachStates)
	{
		// Each duplex half is looked up separately, and a missing key gives (null, null). The
		// ordering ranks any state other than Attached first, then no state, then Attached, and
		// FirstOrDefault takes the top entry. For example, halves reporting "Attached" and nothing
		// give null, while "Attached" and "Failed" give "Failed". The binding therefore shows
		// Attached only when every half is attached. An empty expansion also yields null.
		return ownedRows.Select(r =>
		{
			// One binding covers a duplex pair: report inbound||outbound.
			var attach = SchedulerPairing.ExpandDuplex(r.Resource.EntityType, r.Binding.Inbound, r.Binding.Outbound)
				.Select(half => attachStates.TryGetValue(r.Core.Id.ToString() + "|" + r.Binding.PartyLineKey + "|" + SchedulerPrepareRequestFactory.ResourceKeyOf(half.EntityType, r.Resource.SessionId, r.Resource.ChannelIndex), out var found) ? found : default((string? State, string? Message)))
					.OrderBy(found => found.State switch { null => 1, "Attached" => 2, _ => 0 })
				.FirstOrDefault();
			// Label uses the dictionary indexer, so a resource id missing from resourceNames
			// throws KeyNotFoundException. A party line with no label falls back to showing its
			// key. The Id!.Value reads assume all rows are already persisted.
			return new SchedulerEventBindingDto
			{
				Id = r.Binding.Id!.Value,
				SiteId = r.Site.Id!.Value,
				SiteName = r.Site.Name,
				PartyLineKey = r.Binding.PartyLineKey,
				PartyLineLabel = partyLineLabels.GetValueOrDefault(r.Binding.PartyLineKey, r.Binding.PartyLineKey),
				ResourceId = r.Resource.Id!.Value,
				Label = resourceNames[r.Resource.Id!.Value],
				EntityType = r.Resource.EntityType,
				SessionId = (uint)r.Resource.SessionId,
				ChannelIndex = r.Resource.ChannelIndex,
				Inbound = r.Binding.Inbound,
				Outbound = r.Binding.Outbound,
				AttachState = attach.State,
				AttachMessage = attach.Message,
			};
		}).ToList();
	}

	/// <summary>
	/// Count lookups such as unreadCounts and partyLineCounts fall back to 0 for events they don't
	/// contain, so callers may leave out events that have no entries.
	/// </summary>
	private List<SchedulerEventSummaryDto> BuildEventSummaries(
		List<SchedulerEventModel> events, Dictionary<long, string> participantNames,
		List<SchedulerEventParticipantModel> eventParticipants, long? localParticipantId,
		Dictionary<long, int> unreadCounts, Dictionary<long, int> partyLineCounts,
		List<SchedulerEventSiteModel> sites, List<SchedulerEventFeedModel> feeds,
		List<SchedulerEventReceiveModel> receives, List<SchedulerEventCoreModel> localCores,
		Dictionary<long, string> adminVersions)
	{
		// Each event scans the whole participant, site and group lists, so cost grows with events
		// times rows. Accepted counts Invited alongside Accepted. Awaiting-approval is always 0
		// for remote-origin events and skips participants admitted despite a mismatch. GroupIds
		// merges non-null feed groups with receive groups without duplicates, while FeedCount
		// includes feeds with no group. Cancelled or completed events are never editable.
		return events.Select(e =>
		{
			// The event must already be persisted, because Id!.Value throws when Id is null.
			var id = e.Id!.Value;
			// This is the local participant's own invite row for this event. When no row matches,
			// local is null and every Local* field below falls back to null or false.
			var local = eventParticipants.FirstOrDefault(s => s.SchedulerEventModelId == id && s.SchedulerParticipantModelId == localParticipantId);
			// If the origin participant's name is missing it shows as "unknown participant". A
			// handover target whose name can't be found gives a null HandedOverToName.
			// Remote-origin events split their stored HostCoreVersions, while local events gather
			// the live version of each local core through the instance manager.
			return new SchedulerEventSummaryDto
			{
				Id = id,
				PartitionId = e.PartitionId,
				EventGuid = e.EventGuid,
				Name = e.Name,
				OwnerName = e.OwnerName,
				Status = e.Status,
				StartUtcMs = e.StartUtcMs,
				EndUtcMs = e.EndUtcMs,
				Timezone = e.Timezone,
				IsRecurring = e.IsRecurring,
				IsOngoing = e.IsOngoing,
				Tags = SchedulerEventService.SplitTags(e.Tags),
				IsRemoteOrigin = e.IsRemoteOrigin,
				OriginParticipantName = participantNames.TryGetValue(e.OriginSchedulerParticipantModelId, out var n) ? n : "unknown participant",
				LocalInviteStatus = local?.InviteStatus,
				LocalAcknowledged = local?.Acknowledged ?? false,
				LocalRejectReason = local?.RejectReason,
				LocalCanPublishNonPartyLineAudio = local?.CanPublishNonPartyLineAudio ?? false,
				IsAdministrator = SchedulerAdministration.IsAdministrator(e),
				IsLocked = e.IsLocked,
				CanEdit = e.Status is not SchedulerEventStatus.Cancelled and not SchedulerEventStatus.Completed
							&& SchedulerAdministration.CanEdit(e, local?.InviteStatus),
				HandedOverToName = e.HandedOverToSchedulerParticipantModelId is { } h
					&& participantNames.TryGetValue(h, out var handover)
						? handover : null,
				UnreadChangeCount = unreadCounts.TryGetValue(id, out var unread) ? unread : 0,
				MeshFrozen = e.MeshFrozenAtUtcMs is not null,
				PartyLineCount = partyLineCounts.TryGetValue(id, out var lines) ? lines : 0,
				SiteIds = sites.Where(r => r.SchedulerEventModelId == id).Select(r => r.SchedulerSiteModelId).ToList(),
				GroupIds = feeds.Where(f => f.SchedulerEventModelId == id && f.SchedulerGroupModelId is not null).Select(f => f.SchedulerGroupModelId!.Value)
					.Concat(receives.Where(r => r.SchedulerEventModelId == id).Select(r => r.SchedulerGroupModelId)).Distinct().ToList(),
				FeedCount = feeds.Count(f => f.SchedulerEventModelId == id),
				AcceptedParticipantCount = eventParticipants.Count(s => s.SchedulerEventModelId == id && s.InviteStatus is SchedulerParticipantInviteStatus.Accepted or SchedulerParticipantInviteStatus.Invited),
				InvitedParticipantCount = eventParticipants.Count(s => s.SchedulerEventModelId == id),
				HostCancelledAtUtcMs = e.HostCancelledAtUtcMs,
				HostCancelReason = e.HostCancelReason,
				HostCancelResolution = e.HostCancelResolution,
				MismatchedCorePolicy = e.MismatchedCorePolicy,
				HostCoreVersions = e.IsRemoteOrigin
					? SchedulerCoreVersions.Split(e.HostCoreVersions)
					: SchedulerCoreVersions.Known(localCores.Where(c => c.SchedulerEventModelId == id)
						.Select(c => SchedulerCoreVersions.OfLocalCore(_instanceManager, c.AtherInstanceModelId))),
				HostAdminVersion = adminVersions.GetValueOrDefault(e.OriginSchedulerParticipantModelId),
				LocalAwaitingHostApproval = local?.AwaitingHostApproval ?? false,
				AwaitingApprovalCount = e.IsRemoteOrigin ? 0 : eventParticipants.Count(s => s.SchedulerEventModelId == id && s.InviteStatus == SchedulerParticipantInviteStatus.AwaitingApproval && !s.AdmittedDespiteMismatch),
			};
		}).ToList();
	}

	/// <summary>
	/// Because this uses ToDictionary, two participants with the same Id throw ArgumentException.
	/// Participants that are not yet persisted throw on Id!.Value.
	/// </summary>
	public static Dictionary<long, string> ParticipantNames(IEnumerable<SchedulerParticipantModel> participants)
		=> participants.ToDictionary(s => s.Id!.Value, s => s.Name);

	// The local participant reports this administrator's own version.
	public static Dictionary<long, string> AdminVersionsOf(IEnumerable<SchedulerParticipantModel> participants)
		=> participants.ToDictionary(s => s.Id!.Value, s => s.IsLocal ? LocalAdminVersion : s.AdminVersion);

	// Ordered oldest-first.
	public static List<SchedulerInviteResponseDto> BuildInviteStatus(
		IEnumerable<(SchedulerEventParticipantModel Status, SchedulerEventModel Event, string HostName)> rows)
		=> rows.Select(x => new SchedulerInviteResponseDto
			{
				EventId = x.Event.Id!.Value,
				EventName = x.Event.Name,
				HostName = x.HostName,
				StartUtcMs = x.Event.StartUtcMs,
				EndUtcMs = x.Event.EndUtcMs,
				Status = x.Status.InviteStatus,
				Acknowledged = x.Status.Acknowledged,
				// The responded-moment doubles as the event timestamp; a bare
				// ack (no response yet) falls back to the invite time.
				AtUtcMs = x.Status.RespondedAtUtcMs ?? x.Status.AcknowledgedAtUtcMs ?? x.Event.CreatedAtUtcMs,
				Reason = x.Status.RejectReason,
				LastError = x.Status.LastError,
			})
			.OrderBy(r => r.AtUtcMs)
			.ToList();

	/// <summary>
	/// The result maps party line key to label, which is the shape BuildEventBindingDtos reads as
	/// partyLineLabels. A duplicate PartyLineKey among the bindings throws ArgumentException.
	/// </summary>
	public static Dictionary<string, string> LabelsOfBindings(IEnumerable<SchedulerEventPartyLineModel> ownedBindings)
		=> ownedBindings.ToDictionary(p => p.PartyLineKey, p => p.Label);

	// Scheduler events' cores with their addresses and port band.
	private List<SchedulerEventCoreDto> BuildEventCoreDtos(
		IEnumerable<SchedulerEventCoreModel> cores, string localAdminVersion)
		=> cores.Select(c => new SchedulerEventCoreDto
		{
			PeerKey = c.PeerKey, DisplayName = c.DisplayName, AudioIpAddress = c.AudioIpAddress, PublicIpAddress = c.PublicIpAddress,
			PortBase = c.PortBase, PeerIndex = c.PeerIndex, IsLocal = c.AtherInstanceModelId is not null,
			PushState = c.PushState,
			LastError = c.LastError,
			LastPushedAtUtcMs = c.LastPushedAtUtcMs,
			// Local rows render the build version live; remote rows keep the
			// persisted report.
			CoreVersion = c.AtherInstanceModelId is not null
				? SchedulerCoreVersions.OfLocalCore(
					_instanceManager, c.AtherInstanceModelId)
				: c.CoreVersion,
		}).ToList();

	/// <summary>Cores whose port base lies outside the scheduler port range.</summary>
	public static List<SchedulerEventCoreModel> PortRangeViolations(
		IEnumerable<SchedulerEventCoreModel> cores, SchedulerPortRangeDto range)
		=> cores.Where(c => c.PortBase < range.SchedulerPortRangeStart || c.PortBase > range.SchedulerPortRangeEnd)
			.ToList();
}
