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
            var list = await eop.EventsOnCore(id, cancellationToken);
            return Ok(list);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetRouting(long id, [FromBody] SchedulerSetRoutingDto dto, CancellationToken cancellationToken)
        {
            var result = await eoo.SetRouting(id, dto.Feeds, dto.Receives, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<List<SchedulerPanelRoleChoiceDto>>> GetPanelRoleChoices(long id, CancellationToken cancellationToken)
        {
            var choices = await eoo.PanelRoleChoices(id, cancellationToken);
            return Ok(choices);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetPartyLineRoles(long id, [FromBody] SchedulerSetPartyLineRolesDto dto, CancellationToken cancellationToken)
        {
            var result = await eoo.SetPartyLineRoles(id, dto.PartyLines, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetFeedInPanel(long id, [FromBody] SchedulerSetFeedInPanelDto dto, CancellationToken cancellationToken)
        {
            var result = await eoo.SetFeedInPanel(id, dto.FeedKey, dto.Show, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// Returns null when the site's configuration is acceptable, otherwise a message for the
        /// caller. A site with no audio network configuration passes.
        /// </summary>
        private async Task<string> ConfigurationProblem(SchedulerSiteDto dto, CancellationToken cancellationToken)
        {
            if (dto.AtherInstanceAudioNetworkConfigurationModelId is not { } ancId) return null;
            var anc = await eon.AtherInstanceAudioNetworkConfiguration.FirstOrDefaultAsync(a => a.Id == ancId, cancellationToken);
            if (anc is null) return "no such audio network configuration";
            // A configuration may be used only by the core that owns it, so the site's core id
            // must match the configuration's owner.
            if (anc.AtherInstanceModelId != dto.AtherInstanceModelId) return "that audio network configuration belongs to another quamenia-core";
            return null;
        }
    }
}
