using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Databases;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
	public partial class SchedulerController : ControllerBase
	{
		/// <summary>
		/// Sets a site's resources — the settable form of the site's resources must match exactly: a resource in the list is created or
		/// updated, and one left out is deleted along with its endpoints. deleting the resource that mixes the site's commentators
		/// needs `confirmed` — the answer to the prompt says the clients that were picked for the commentator link go too.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPost("{id:long}")]
		public async Task<ActionResult<SchedulerSetSiteResourcesResultDto>> SetSiteResources(long id, [FromBody] SchedulerSetSiteResourcesDto dto, CancellationToken cancellationToken)
		{
			var result = await _sites.SetResources(id, dto.Resources, dto.Confirmed, cancellationToken);
			// A request that still needs confirmation is not an error. It is answered with 200 so
			// the client can ask the operator and send it again with Confirmed set.
			return result.Success || result.NeedsConfirmation ? Ok(result) : BadRequest(result);
		}

		/// <summary>
		/// Sets (or clears) the id of the ather-core RESOURCE that is a dante line's partner — a dante line runs in both directions and
		/// their two resource ids are tied to each other in Ravenna. The site a partner MEANS is matched by NAME, against the core
		/// — see its answer for what it names; a site name is only reported when it matches exactly one site on that core.
		/// An operator resource _knows_ its partner from the ids already in the model; an 'all' input resource only takes one here.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPut("{id:long}")]
		public async Task<IActionResult> SetResourcePartner(long id, [FromBody] SchedulerResourcePartnerSetDto dto, CancellationToken cancellationToken)
		{
			var error = await _sites.SetPartner(id, dto.PartnerResourceId, cancellationToken);
			// A null error means the partner was set.
			return error == null ? Ok() : BadRequest(error);
		}

		/// <summary>
		/// The site's firewall — what of the stream and of audio from and to other cores is open, and what
		/// happens if further capacity is wanted. There is no putting it: the socket model marks what is
		/// needed, and every ather-core in the cluster enforces ITS OWN copy of the socket model.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<SchedulerFirewallDto>> GetSiteFirewall(long id, CancellationToken cancellationToken)
		{
			var firewall = await _firewall.ForSite(id, cancellationToken);
			// Null means there is no such site and answers 404.
			return firewall == null ? NotFound() : Ok(firewall);
		}

		/// <summary>
		/// Sets or clears the address the site's scheduler audio is reached at. An empty value clears it;
		/// any other value has to be an IPv4 address.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPost("{id:long}")]
		public async Task<ActionResult<SchedulerAudioAddressDto>> SetSiteAudioAddress(long id, [FromBody] SchedulerAudioAddressDto dto, CancellationToken cancellationToken)
		{
			// The query is tracked, so SaveChangesAsync below writes the new address.
			var site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
			if (site == null)
			{
				return NotFound();
			}

			var address = string.IsNullOrWhiteSpace(dto.SchedulerAudioAddress) ? null : dto.SchedulerAudioAddress.Trim();
			if (address != null && !SchedulerFailover.IsIpv4(address))
			{
				return BadRequest("the scheduler audio address must be an IPv4 address, like 10.0.0.50");
			}

			site.SchedulerAudioAddress = address;
			await _context.SaveChangesAsync(cancellationToken);
			// This echoes the stored form: the trimmed address, or null when it was cleared.
			return Ok(new SchedulerAudioAddressDto { SchedulerAudioAddress = address });
		}

		private static async Task<bool> PushPortRangeToCore(AtherInstanceModel instance, CancellationToken cancellationToken)
		{
			try
			{
				using var channel = Utilities.CreateGrpcChannel(instance.GrpcUri!);
				var client = new SystemService.SystemServiceClient(channel);
				// One deadline covers both the read and the write, so the whole push gets ten
				// seconds in total, not ten per call.
				var deadline = DateTime.UtcNow.AddSeconds(10);

				// Current settings are read first and only the two port-range fields are changed,
				// so the write sends back every other system setting as the core reported it.
				var current = await client.GetSystemSettingsAsync(new GetSystemSettingsRequest { UserData = 0 }, null, deadline, cancellationToken);
				var settings = current.SystemSettings;
				// The caller must have set GrpcUri and both range ends. A missing one throws here,
				// and only RpcException is turned into false.
				settings.SchedulerPortRangeStart = (uint)instance.SchedulerPortRangeStart!.Value;
				settings.SchedulerPortRangeEnd = (uint)instance.SchedulerPortRangeEnd!.Value;

				await client.SetSystemSettingsAsync(new SetSystemSettingsRequest { UserData = 0, SystemSettings = settings }, null, deadline, cancellationToken);
				return true;
			}
			catch (RpcException)
			{
				// A false result means the core call failed. Whether the first call already took
				// effect is not known here.
				return false;
			}
		}

		/// <summary>
		/// The events a site's ather-core runs itself — the ATHER client is switched to this gRPC server,
		/// so its events are seen here like any other's. a core that cannot be reached is answered
		/// with nothing.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<IEnumerable<SchedulerResourceUsageDto>>> GetCoreEvents(long id, CancellationToken cancellationToken)
		{
			var events = await _sites.EventsOnCore(id, cancellationToken);
			// Always 200. A core that cannot be reached gives an empty list, not an error.
			return Ok(events);
		}

		/// <summary>
		/// An event's version of the site routing — which sites its clients feed into which other sites' clients,
		/// as the name of the site it refers to. The protocol's SetRouting replaces ALL lines at once and
		/// dante1 and dante2 are set in one call. A site whose name does not match exactly one site of the
		/// event is reported back — give the whole set again once it has been fixed.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPost("{id:long}")]
		public async Task<ActionResult<SchedulerEventResult>> SetRouting(long id, [FromBody] SchedulerSetRoutingDto dto, CancellationToken cancellationToken)
		{
			var result = await _events.SetRouting(id, dto.Feeds, dto.Receives, cancellationToken);
			return result.Success ? Ok(result) : BadRequest(result);
		}

		[Authorize(Policy = "AudioNetworkConfigurations_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<List<SchedulerPanelRoleChoiceDto>>> GetPanelRoleChoices(long id, CancellationToken cancellationToken)
		{
			// Always 200, and an event without choices gives an empty list.
			var choices = await _events.PanelRoleChoices(id, cancellationToken);
			return Ok(choices);
		}

		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPost("{id:long}")]
		public async Task<ActionResult<SchedulerEventResult>> SetPartyLineRoles(long id, [FromBody] SchedulerSetPartyLineRolesDto dto, CancellationToken cancellationToken)
		{
			var result = await _events.SetPartyLineRoles(id, dto.PartyLines, cancellationToken);
			return result.Success ? Ok(result) : BadRequest(result);
		}

		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPost("{id:long}")]
		public async Task<ActionResult<SchedulerEventResult>> SetFeedInPanel(long id, [FromBody] SchedulerSetFeedInPanelDto dto, CancellationToken cancellationToken)
		{
			var result = await _events.SetFeedInPanel(id, dto.FeedKey, dto.Show, cancellationToken);
			return result.Success ? Ok(result) : BadRequest(result);
		}

		/// <summary>
		/// Returns null when the site's core and configuration may be used, otherwise the first
		/// problem as a message. The configuration's ownership is checked before the cluster
		/// booking.
		/// </summary>
		private async Task<string?> ConfigurationProblem(SchedulerSiteDto dto, CancellationToken cancellationToken)
		{
			if (dto.AtherInstanceAudioNetworkConfigurationModelId != null)
			{
				var configuration = await _context.AtherInstanceAudioNetworkConfiguration.FirstOrDefaultAsync(a => a.Id == dto.AtherInstanceAudioNetworkConfigurationModelId.Value, cancellationToken);
				if (configuration == null)
				{
					return "no such audio network configuration";
				}

				// With no core given, a configuration that belongs to some core is reported as
				// belonging to another.
				if (configuration.AtherInstanceModelId != dto.AtherInstanceModelId)
				{
					return "that audio network configuration belongs to another ather-core";
				}
			}

			// a second site cannot book THE SAME CLUSTER's audio network through any of its — or its peer's —
			// configurations, which IS how a core is told apart: a primary, a standby and a witness are single
			// boxes without an engineer pair. The room and the client names are told apart further on.
			if (dto.AtherInstanceModelId != null)
			{
				var instanceId = dto.AtherInstanceModelId.Value;
				var pair = await SchedulerFailover.PairOfSiteAsync(_context, instanceId, dto.AtherInstanceAudioNetworkConfigurationModelId, cancellationToken);
				return SchedulerFailover.BookingProblem(pair, instanceId);
			}
			return null;
		}

		/// <summary>
		/// Which cluster a site belongs to and what its standby carries — everything of it the WPF client
		/// needs to decide whether it still runs on its own audio. Null unless the site's core is the active
		/// one of a cluster.
		/// </summary>
		private async Task<SchedulerSiteFailoverDto?> FailoverOf(SchedulerSiteDto site, CancellationToken cancellationToken)
		{
			if (site.AtherInstanceModelId == null)
			{
				return null;
			}

			var pair = await SchedulerFailover.PairOfSiteAsync(_context, site.AtherInstanceModelId.Value, site.AtherInstanceAudioNetworkConfigurationModelId, cancellationToken);
			// Only a site on a cluster's active core gets failover details. A standby or witness
			// site gets null.
			if (pair == null || pair.RoleOf(site.AtherInstanceModelId.Value) != SchedulerFailoverRole.Active)
			{
				return null;
			}

			// Both names are fetched in one query. A missing instance leaves its name null through
			// GetValueOrDefault rather than throwing.
			var names = await _context.AtherInstance.AsNoTracking()
				.Where(i => i.Id == pair.Cluster.StandbyInstanceId || i.Id == pair.Cluster.WitnessInstanceId)
				.ToDictionaryAsync(i => i.Id!.Value, i => i.Name, cancellationToken);

			return new SchedulerSiteFailoverDto
			{
				ClusterName = pair.Cluster.Name,
				StandbyName = names.GetValueOrDefault(pair.Cluster.StandbyInstanceId),
				WitnessName = names.GetValueOrDefault(pair.Cluster.WitnessInstanceId),
				VirtualIp = pair.VirtualIp,
				// a partner that does not carry this site's events keeps its own scheduler audio — the client is
				// shown it, and is told when the value follows the partner's scheduler rather than this network.
				CarriesEvents = pair.CarriesEvents && string.IsNullOrWhiteSpace(site.SchedulerAudioAddress)
			};
		}
	}
}
