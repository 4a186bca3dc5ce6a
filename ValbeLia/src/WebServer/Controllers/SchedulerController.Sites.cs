using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Serilog;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
        /// <summary>
        /// Sends the instance's scheduler port range to its core and reports whether the core
        /// accepted it. Returns false only when a gRPC call fails; other exceptions propagate to
        /// the caller.
        /// </summary>
        private static async Task<bool> PushPortRangeToCore(
            AtherInstanceModel instance,
            CancellationToken cancellationToken)
        {
            try
            {
                using var channel = Utilities.CreateGrpcChannel(instance.GrpcUri);
                var client = new SystemService.SystemServiceClient(channel);
                // One deadline covers both calls, so the read and the write together must finish
                // within ten seconds.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                // Reads the core's current settings first so that the write changes only the two
                // port fields and resends every other setting unchanged.
                var current = await client.GetSystemSettingsAsync(
                    new GetSystemSettingsRequest { UserData = 0 }, null, deadline, cancellationToken);
                var systemSettings = current.SystemSettings;
                // The cast to uint does not check the value, so a negative range bound would reach
                // the core as a large unsigned number.
                systemSettings.SchedulerPortRangeStart = (uint)instance.SchedulerPortRangeStart;
                systemSettings.SchedulerPortRangeEnd = (uint)instance.SchedulerPortRangeEnd;
                await client.SetSystemSettingsAsync(
                    new SetSystemSettingsRequest { UserData = 0, SystemSettings = systemSettings },
                    null, deadline, cancellationToken);
                return true;
            }
            catch (RpcException)
            {
                // A failed read means nothing was written. A failed write leaves the core on its
                // previous range.
                return false;
            }
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<SchedulerResourceUsageDto>>> GetCoreEvents(long id, CancellationToken cancellationToken)
        {
            var list = await _sites.EventsOnCore(id, cancellationToken);
            return Ok(list);
        }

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
        /// Returns null when the site's configuration is acceptable, otherwise a message for the
        /// caller. A site with no audio network configuration passes.
        /// </summary>
        private async Task<string> ConfigurationProblem(SchedulerSiteDto dto, CancellationToken cancellationToken)
        {
            if (dto.AtherInstanceAudioNetworkConfigurationModelId is not { } ancId) return null;
            var anc = await _context.AtherInstanceAudioNetworkConfiguration.FirstOrDefaultAsync(a => a.Id == ancId, cancellationToken);
            if (anc is null) return "no such audio network configuration";
            // A configuration may be used only by the core that owns it, so the site's core id
            // must match the configuration's owner.
            if (anc.AtherInstanceModelId != dto.AtherInstanceModelId) return "that audio network configuration belongs to another quamenia-core";
            return null;
        }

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
            if (address != null && !(System.Net.IPAddress.TryParse(address, out var ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
            {
                return BadRequest("the scheduler audio address must be an IPv4 address, like 10.0.0.50");
            }

            site.SchedulerAudioAddress = address;
            await _context.SaveChangesAsync(cancellationToken);
            // This echoes the stored form: the trimmed address, or null when it was cleared.
            return Ok(new SchedulerAudioAddressDto { SchedulerAudioAddress = address });
        }
    }
}
