/*
 * Reads and edits the scheduler sites, resources and groups that belong to one instance, and turns
 * them into DTOs. Each public method first filters by atherInstanceId, so a site id from another
 * instance is not found. Mute state and receivers come from the ProcessAudioManager passed in, not
 * from the database. SetSiteResourcesAsync rebuilds a site's resource list inside one transaction
 * and moves group memberships from the old resource rows onto the new ones. It then rereads the
 * site through ListSitesAsync.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using SilverFishcoreApiBridge.Coreservice;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.WebServer.Dto;
using ValbeLia.WebServer.Responses;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Services.Scheduler;

public class SchedulerSiteService(ApplicationContext db)
{
	/// <summary>
	/// Builds every site of the instance, sorted by name, with two queries: one for the sites and
	/// one for all of their resources, grouped by site id. A site with no resources gets an empty
	/// list through GetValueOrDefault. GroupMemberships is always empty here, and receivers are
	/// only looked up when includeContent is true. Muted comes from the live ProcessAudioManager
	/// state, not from the stored Muted column.
	/// </summary>
	public async Task<List<SchedulerSiteDto>> ListAllAsync(ProcessAudioManager processAudioManager, long atherInstanceId, bool includeContent, CancellationToken cancellationToken = default)
	{
		List<SchedulerSiteModel> sites = await db.SchedulerSiteModels
			.AsNoTracking()
			.Where(s => s.AtherInstanceModelId == atherInstanceId)
			.OrderBy(s => s.Name)
			.ToListAsync(cancellationToken);

		List<long> siteIds = sites.Select(s => s.Id!.Value).ToList();
		Dictionary<long, List<SchedulerSiteResourceModel>> resourcesBySite = (await db.SchedulerSiteResourceModels
			.AsNoTracking()
			.Where(r => siteIds.Contains(r.SchedulerSiteModelId))
			.ToListAsync(cancellationToken))
			.GroupBy(r => r.SchedulerSiteModelId)
			.ToDictionary(g => g.Key, g => g.ToList());

		return sites.Select(s => new SchedulerSiteDto
		{
			Id = s.Id!.Value,
			Name = s.Name,
			Description = s.Description,
			Resources = resourcesBySite.GetValueOrDefault(s.Id!.Value, []).Select(r => new SchedulerSiteResourceDto
			{
				Id = r.Id!.Value,
				SiteId = r.SchedulerSiteModelId,
				SessionId = (uint)r.SessionId,
				ChannelIndex = (int)r.ChannelIndex,
				EntityType = r.EntityType,
				CanFeed = r.CanFeed,
				CanTake = r.CanTake,
				Muted = processAudioManager.IsResourceMuted(atherInstanceId, r.EntityType, r.SessionId, r.ChannelIndex),
				GroupMemberships = [],
				Receivers = includeContent ? GetReceivers(processAudioManager, atherInstanceId, r) : []
			}).ToList()
		}).ToList();
	}

	/// <summary>
	/// Returns an empty list instead of throwing when the site does not belong to the instance.
	/// </summary>
	public async Task<List<SchedulerGroupDto>> ListGroupsAsync(long atherInstanceId, long siteId, bool includeContent, CancellationToken cancellationToken = default)
	{
		SchedulerSiteModel? site = await db.SchedulerSiteModels
			.AsNoTracking()
			.FirstOrDefaultAsync(s => s.Id == siteId && s.AtherInstanceModelId == atherInstanceId, cancellationToken);
		if (site is null)
			return [];

		List<long> resourceIds = await db.SchedulerSiteResourceModels
			.AsNoTracking()
			.Where(r => r.SchedulerSiteModelId == siteId)
			.Select(r => r.Id!.Value)
			.ToListAsync(cancellationToken);

		// Groups are sorted by OrderIndex, and by Name when two share an index.
		List<SchedulerGroupModel> groups = await db.SchedulerGroupModels
			.AsNoTracking()
			.Where(g => g.SchedulerSiteModelId == siteId)
			.OrderBy(g => g.OrderIndex)
			.ThenBy(g => g.Name)
			.ToListAsync(cancellationToken);

		// Joins each membership to its resource row, so every group entry carries the resource's
		// type and feed/take flags without a query per group.
		var members = await db.SchedulerGroupResourceModels
			.AsNoTracking()
			.Where(m => resourceIds.Contains(m.SchedulerSiteResourceModelId))
			.Join(db.SchedulerSiteResourceModels.AsNoTracking(),
				m => m.SchedulerSiteResourceModelId,
				r => r.Id!.Value,
				(m, r) => new { m.SchedulerGroupModelId, Resource = r })
			.ToListAsync(cancellationToken);

		// Every member resource belongs to siteId, and names holds every resource of that site, so
		// the indexer below finds each id.
		Dictionary<long, string> names = await ResolveResourceNamesAsync(atherInstanceId, siteId, cancellationToken);

		return groups.Select(g => new SchedulerGroupDto
		{
			Id = g.Id,
			SiteId = g.SchedulerSiteModelId,
			Name = g.Name,
			Description = g.Description,
			Prefix = g.Prefix,
			OrderIndex = g.OrderIndex,
			Resources = members.Where(m => m.SchedulerGroupModelId == g.Id).Select(m => new SchedulerGroupResourceDto
			{
				ResourceId = m.Resource.Id!.Value,
				Label = names[m.Resource.Id!.Value],
				EntityType = m.Resource.EntityType,
				CanFeed = m.Resource.CanFeed,
				CanTake = m.Resource.CanTake
			}).ToList()
		}).ToList();
	}

	/// <summary>
	/// Replaces every resource of a site with request.Resources and carries group memberships
	/// across. When Resources is null, nothing changes and an empty result with no site or warnings
	/// is returned. Throws if the site is not found for the instance.
	/// </summary>
	public async Task<SchedulerSetSiteResourcesResultDto> SetSiteResourcesAsync(ProcessAudioManager processAudioManager, IBridgeService? bridge, long atherInstanceId, long id, SchedulerSetSiteResourcesRequest request, CancellationToken cancellationToken = default)
	{
		if (request.Resources is null)
			return new SchedulerSetSiteResourcesResultDto();
		List<string> warnings = new();

		SchedulerSiteModel? site = await db.SchedulerSiteModels
			.FirstOrDefaultAsync(s => s.Id == id && s.AtherInstanceModelId == atherInstanceId, cancellationToken)
		                           ?? throw new InvalidOperationException("Scheduler site not found.");
		// The transaction spans ApplyResourcesAsync's per-row saves and the final save. If the
		// duplicate-name check throws, the transaction is disposed without a commit, and the new
		// rows are rolled back.
		await using var transaction = await db.Database.BeginTransactionAsync(cancellationToken);
		List<SchedulerSiteResourceModel> existing = await db.SchedulerSiteResourceModels
			.Where(r => r.SchedulerSiteModelId == id)
			.ToListAsync(cancellationToken);
		// Loaded before any new rows are added, so this list holds only the old rows that are to
		// be removed.
		List<SchedulerSiteResourceModel> toRemove = existing;
		List<long> previousIds = existing.Select(r => r.Id!.Value).ToList();
		// Memberships of the old rows are captured untracked before those rows are removed, so the
		// warning step below can still read them after the commit.
		List<SchedulerGroupResourceModel> previousMemberships = await db.SchedulerGroupResourceModels
			.AsNoTracking()
			.Where(m => previousIds.Contains(m.SchedulerSiteResourceModelId))
			.ToListAsync(cancellationToken);
		await ApplyResourcesAsync(atherInstanceId, id, request.Resources, warnings, cancellationToken);
		// Removal is queued only after ApplyResourcesAsync, because that method saves after each
		// add. Queued earlier, the old rows would already be deleted by the first save there,
		// while their memberships are still being looked up.
		db.SchedulerSiteResourceModels.RemoveRange(toRemove);

		List<SchedulerGroupModel> groups = await db.SchedulerGroupModels
			.Where(g => g.SchedulerSiteModelId == id)
			.ToListAsync(cancellationToken);
		// Group names are compared trimmed and lower-cased, so "Drums " and "drums" both become
		// "drums" and cause a throw before anything is committed.
		foreach (IGrouping<string, string> set in groups.Select(g => g.Name.Trim().ToLower())
			         .GroupBy(g => g))
		{
			if (set.Count() > 1)
				throw new InvalidOperationException(
					$"Two or more groups with similar channel names were provided. First found at {set.FirstOrDefault()} ");
		}

		await db.SaveChangesAsync(cancellationToken);
		await transaction.CommitAsync(cancellationToken);
		// The warning pass runs only after the commit, and only when resources were sent and the
		// caller has not confirmed.
		if (request.Resources.Count > 0 && !request.Confirmed)
		{
			List<long> resources = await db.SchedulerSiteResourceModels
				.Where(r => r.SchedulerSiteModelId == id)
				.Select(r => r.Id!.Value)
				.ToListAsync(cancellationToken);
			List<SchedulerGroupResourceModel> memberships = await db.SchedulerGroupResourceModels
				.Where(m => resources.Contains(m.SchedulerSiteResourceModelId))
				.ToListAsync(cancellationToken);
			// Gets the loadout event ids loaded per site from the current loadouts. A site with
			// nothing loaded gets an empty set.
			Dictionary<long, HashSet<long>> loaded = await processAudioManager.GetLoadedLoadoutEventIdsPerSiteAsync(
				SiteRuntimeLoader.ToCurrentEntries(processAudioManager.GetLoadouts(atherInstanceId)));
			HashSet<long> loadoutIds = loaded.GetValueOrDefault(id, []);
			List<ValbeLia.WebServer.DataTransferObjects.Scheduler.SchedulerResourceUsageDto> groupUsage = await processAudioManager
				.SiteCurrentUsageAsync(
					loadoutIds,
					memberships
						.Where(m => resources.Contains(m.SchedulerSiteResourceModelId))
						.Select(m => new KeyValuePair<long, int?>(m.SchedulerSiteResourceModelId, (int?)m.SchedulerGroupModelId)),
					true, cancellationToken);
			// Null GroupIds are dropped, so the foreach below can unbox each remaining value to
			// int.
			HashSet<int?> allowedGroupIds = request.Resources.Select(r => (int?)r.GroupId)
				.Where(g => g.HasValue).Distinct().ToHashSet();
			foreach (int value in allowedGroupIds)
			{
				List<long> groupIds = previousMemberships.Where(r => r.SchedulerSiteResourceModelId == value).ToList()
					.Select(_ => _.SchedulerGroupModelId).ToList();
				// Counts the usage entries whose SourceResourceId differs from value but appears
				// among the group ids of the old memberships for value. One warning is added for
				// each value with a non-zero count.
				int count = groupUsage.Count(g => g.SourceResourceId != value && groupIds.Contains(g.SourceResourceId));
				if (count > 0)
					warnings.Add($"{count} active feed(s) in loaded loadouts use this group as a NEW RESOURCE.");
			}
		}

		return new SchedulerSetSiteResourcesResultDto
		{
			Site = (await ListSitesAsync(processAudioManager, atherInstanceId, cancellationToken)).First(s => s.Id == id),
			Warnings = warnings
		};
	}

	/// <summary>
	/// Adds one resource row per request entry and saves each one at once, so model.Id is set
	/// before it is used for a membership. The group is found by treating req.GroupId as an old
	/// resource id: the first membership of that resource whose group is on this site. When no such
	/// membership exists, group stays 0, and a warning is added only if a GroupId was given.
	/// </summary>
	private async Task ApplyResourcesAsync(long atherInstanceId, long id, List<SchedulerSetSiteResourceRequest> resources, List<string> warnings, CancellationToken cancellationToken)
	{
		foreach (SchedulerSetSiteResourceRequest req in resources)
		{
			// Throws for values outside the EntityType enum as well as for NetpageLocation, and
			// the message names only the latter. An earlier entry may already have been saved, and
			// the caller's transaction rolls it back.
			if (!Enum.IsDefined(req.EntityType) || req.EntityType == EntityType.NetpageLocation)
				throw new InvalidOperationException("NetpageLocation is not a valid scheduler-site resource.");


			SchedulerSiteResourceModel model = new()
			{
				SchedulerSiteModelId = id, SessionId = req.SessionId, ChannelIndex = req.ChannelIndex,
				EntityType = req.EntityType, CanFeed = req.CanFeed, CanTake = req.CanTake, Muted = req.Muted
			};
			db.SchedulerSiteResourceModels.Add(model);
			await db.SaveChangesAsync(cancellationToken);
			long group = await db.SchedulerGroupResourceModels.Include(_ => _.SchedulerGroupModel)
				.Where(_ => _.SchedulerSiteResourceModelId == req.GroupId)
				.Where(_ => _.SchedulerGroupModel!.SchedulerSiteModelId == id)
				.Select(_ => _.SchedulerGroupModelId)
				.FirstOrDefaultAsync();
			if (group == default && req.GroupId is not null)
				warnings.Add("Group assignment not applied because the group no longer exists in the previous layout.");
			// The new membership is only added here. The caller's SaveChangesAsync, or the next
			// loop pass's save, writes it.
			if (group != default)
			{
				db.SchedulerGroupResourceModels.Add(new SchedulerGroupResourceModel
				{
					SchedulerSiteResourceModelId = model.Id!.Value,
					SchedulerGroupModelId = group
				});
			}
		}
	}

	/// <summary>
	/// Works like ListAllAsync with content included, but it also loads memberships and fills
	/// GroupMemberships with the group ids of each resource. A resource with no group gets an empty
	/// list.
	/// </summary>
	public async Task<List<SchedulerSiteDto>> ListSitesAsync(ProcessAudioManager processAudioManager, long atherInstanceId, CancellationToken cancellationToken = default)
	{
		List<SchedulerSiteModel> sites = await db.SchedulerSiteModels
			.AsNoTracking()
			.Where(s => s.AtherInstanceModelId == atherInstanceId)
			.OrderBy(s => s.Name)
			.ToListAsync(cancellationToken);

		List<long> siteIds = sites.Select(s => s.Id!.Value).ToList();
		List<SchedulerSiteResourceModel> allResources = await db.SchedulerSiteResourceModels
			.AsNoTracking()
			.Where(r => siteIds.Contains(r.SchedulerSiteModelId))
			.ToListAsync(cancellationToken);
		Dictionary<long, List<SchedulerSiteResourceModel>> resourcesBySite = allResources
			.GroupBy(r => r.SchedulerSiteModelId)
			.ToDictionary(g => g.Key, g => g.ToList());
		List<long> resourceIds = allResources.Select(r => r.Id!.Value).ToList();
		List<SchedulerGroupResourceModel> memberships = await db.SchedulerGroupResourceModels
			.AsNoTracking()
			.Where(m => resourceIds.Contains(m.SchedulerSiteResourceModelId))
			.ToListAsync(cancellationToken);
		Dictionary<long, List<long>> groupsByResource = memberships
			.GroupBy(m => m.SchedulerSiteResourceModelId)
			.ToDictionary(g => g.Key, g => g.Select(m => m.SchedulerGroupModelId).ToList());

		return sites.Select(s => new SchedulerSiteDto
		{
			Id = s.Id!.Value,
			Name = s.Name,
			Description = s.Description,
			Resources = resourcesBySite.GetValueOrDefault(s.Id!.Value, []).Select(r => new SchedulerSiteResourceDto
			{
				Id = r.Id!.Value,
				SiteId = r.SchedulerSiteModelId,
				SessionId = (uint)r.SessionId,
				ChannelIndex = (int)r.ChannelIndex,
				EntityType = r.EntityType,
				CanFeed = r.CanFeed,
				CanTake = r.CanTake,
				Muted = processAudioManager.IsResourceMuted(atherInstanceId, r.EntityType, r.SessionId, r.ChannelIndex),
				GroupMemberships = groupsByResource.GetValueOrDefault(r.Id!.Value, []),
				Receivers = GetReceivers(processAudioManager, atherInstanceId, r)
			}).ToList()
		}).ToList();
	}

	/// <summary>
	/// Throws through EnsureSiteOwned if the site is not in the instance. A null name is stored as
	/// an empty string.
	/// </summary>
	public async Task<SchedulerGroupDto> CreateGroupAsync(long atherInstanceId, long siteId, SchedulerSaveGroupRequest request, CancellationToken cancellationToken = default)
	{
		EnsureSiteOwned(await db.SchedulerSiteModels.FirstOrDefaultAsync(s => s.Id == siteId && s.AtherInstanceModelId == atherInstanceId, cancellationToken), siteId);
		SchedulerGroupModel model = new()
		{
			SchedulerSiteModelId = siteId,
			Name = request.Name ?? "",
			Description = request.Description,
			Prefix = request.Prefix,
			OrderIndex = request.OrderIndex
		};
		await db.SchedulerGroupModels.AddAsync(model, cancellationToken);
		await db.SaveChangesAsync(cancellationToken);
		// The id is read after SaveChangesAsync, so any store-generated key is already filled in.
		return new SchedulerGroupDto { Id = model.Id, SiteId = siteId, Name = model.Name, Description = model.Description, Prefix = model.Prefix, OrderIndex = model.OrderIndex, Resources = [] };
	}

	/// <summary>
	/// Changes only Name, Description and Prefix. OrderIndex is kept, and a null name becomes an
	/// empty string.
	/// </summary>
	public async Task<SchedulerRenameGroupResultDto> RenameGroupAsync(long atherInstanceId, long siteId, long groupId, SchedulerRenameGroupRequest request, CancellationToken cancellationToken = default)
	{
		EnsureSiteOwned(await db.SchedulerSiteModels.FirstOrDefaultAsync(s => s.Id == siteId && s.AtherInstanceModelId == atherInstanceId, cancellationToken), siteId);
		SchedulerGroupModel model = await db.SchedulerGroupModels.FirstOrDefaultAsync(g => g.Id == groupId && g.SchedulerSiteModelId == siteId, cancellationToken)
		                          ?? throw new InvalidOperationException($"Scheduler group {groupId} not found on site {siteId}.");
		model.Name = request.Name ?? ""; model.Description = request.Description; model.Prefix = request.Prefix;
		await db.SaveChangesAsync(cancellationToken);
		return new SchedulerRenameGroupResultDto { Group = new SchedulerGroupDto { Id = model.Id, SiteId = siteId, Name = model.Name, Description = model.Description, Prefix = model.Prefix, OrderIndex = model.OrderIndex, Resources = [] } };
	}

	/// <summary>
	/// A group that is missing or on another site is ignored without an error. Only a missing site
	/// throws.
	/// </summary>
	public async Task DeleteGroupAsync(long atherInstanceId, long siteId, long groupId, CancellationToken cancellationToken = default)
	{
		EnsureSiteOwned(await db.SchedulerSiteModels.FirstOrDefaultAsync(s => s.Id == siteId && s.AtherInstanceModelId == atherInstanceId, cancellationToken), siteId);
		SchedulerGroupModel? model = await db.SchedulerGroupModels.FirstOrDefaultAsync(g => g.Id == groupId && g.SchedulerSiteModelId == siteId, cancellationToken);
		if (model is not null) { db.SchedulerGroupModels.Remove(model); await db.SaveChangesAsync(cancellationToken); }
	}

	/// <summary>
	/// resourceId is used only to check that the resource is on siteId and in the instance. The
	/// result lists the fallback label of every resource on the site, including the requested one.
	/// </summary>
	public async Task<List<SchedulerResourcePartnerDto>> GetMembershipPartnersAsync(ProcessAudioManager processAudioManager, long atherInstanceId, long siteId, long resourceId, CancellationToken cancellationToken = default)
	{
		SchedulerSiteResourceModel? resource = await db.SchedulerSiteResourceModels
			.AsNoTracking()
			.Include(r => r.SchedulerSiteModel)
			.FirstOrDefaultAsync(r => r.Id == resourceId && r.SchedulerSiteModelId == siteId, cancellationToken);
		if (resource is null || resource.SchedulerSiteModel!.AtherInstanceModelId != atherInstanceId)
			throw new InvalidOperationException("Resource not found.");
		Dictionary<long, string> names = await ResolveResourceNamesAsync(atherInstanceId, siteId, cancellationToken);
		return names.Select(kvp => new SchedulerResourcePartnerDto { Label = kvp.Value })
			.ToList();
	}

	/// <summary>
	/// Maps each resource id of the site to a label built by SchedulerResourceNames.Fallback from
	/// its entity type, session and channel.
	/// </summary>
	private async Task<Dictionary<long, string>> ResolveResourceNamesAsync(long atherInstanceId, long siteId, CancellationToken cancellationToken)
	{
		List<SchedulerSiteResourceModel> resources = await db.SchedulerSiteResourceModels
			.AsNoTracking()
			.Where(r => r.SchedulerSiteModelId == siteId)
			.ToListAsync(cancellationToken);
		Dictionary<long, string> names = new();
		foreach (SchedulerSiteResourceModel r in resources)
		{
			names[r.Id!.Value] = SchedulerResourceNames.Fallback(r.EntityType, r.SessionId, (int)r.ChannelIndex);
		}
		return names;
	}

	/// <summary>
	/// Takes the result of an instance-filtered site lookup, so a null means the site is missing or
	/// belongs to another instance.
	/// </summary>
	private static void EnsureSiteOwned(SchedulerSiteModel? site, long siteId)
	{
		if (site is null) throw new InvalidOperationException($"Scheduler channel {siteId} not found.");
	}
}
