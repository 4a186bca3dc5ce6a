using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValbeLia.Versioning;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.CoreClient;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.Proto.AtherCore.Scheduler.V1;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.Utilities;
using Microsoft.EntityFrameworkCore;
using System.Net.Sockets;
using Makaretu.Dns;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
        // ---------------------------------------------------------------------
        // SITE PROFILES
        // ---------------------------------------------------------------------

        private IQueryable<SchedulerSiteDto> SiteQuery() =>
            grl.SchedulerSite
                .OrderBy(r => r.SchedulerParticipantModelId)
                .ThenBy(r => r.Name)
                .Select(r => new SchedulerSiteDto
                {
                    Id = r.Id,
                    SchedulerParticipantModelId = r.SchedulerParticipantModelId,
                    Name = r.Name,
                    Code = r.Code,
                    AtherInstanceModelId = r.AtherInstanceModelId,
                    AtherInstanceName = r.AtherInstance == null ? null : r.AtherInstance.Name,
                    AtherInstanceAudioNetworkConfigurationModelId = r.AtherInstanceAudioNetworkConfigurationModelId,
                    AudioNetworkConfigurationName = r.AtherInstanceAudioNetworkConfigurationModelId == null
                        ? null
                        : r.AudioNetworkConfiguration.AudioNetworkConfiguration.Name,
                    ConfigurationNotActive = r.AtherInstanceAudioNetworkConfigurationModelId != null &&
                                             !ActiveConfigurations.Ids(grl).Contains(r.AudioNetworkConfiguration.AudioNetworkConfigurationModelId),
                    SchedulerPortRangeStart = r.AtherInstance == null ? null : r.AtherInstance.SchedulerPortRangeStart,
                    SchedulerPortRangeEnd = r.AtherInstance == null ? null : r.AtherInstance.SchedulerPortRangeEnd,
                    SchedulerAudioAddress = r.SchedulerAudioAddress,
                    AllowedResourceCount = r.Resources == null ? 0 : r.Resources.Count,
                    Description = r.Description,
                    StreamCodec = r.StreamCodec,
                    StreamSampleRate = r.StreamSampleRate,
                    StreamPacketTimeMicroseconds = r.StreamPacketTimeMicroseconds,
                    OpusBitrate = r.OpusBitrate,
                    OpusFec = r.OpusFec,
                    OpusExpectedLossPercent = r.OpusExpectedLossPercent,
                    OpusComplexity = r.OpusComplexity,
                });

        /// <summary>
        /// Builds one summary per event, keeping the input order and dropping instance events whose
        /// change is already applied for the same actor.
        /// </summary>
        private async Task<List<SchedulerEventSummaryDto>> Summarize(List<SchedulerEventModel> events, CancellationToken cancellationToken)
        {
            // The suppression set is loaded once for the whole batch, so the loop does a set
            // lookup per event instead of a query.
            var suppressInstances = await GetDeliverableChangeQuery.LoadInstancesAlreadyAppliedAsync(grl, events, cancellationToken);

            // Capacity is an upper bound: suppressed events leave the list shorter than the input.
            var summaries = new List<SchedulerEventSummaryDto>(events.Count);
            foreach (var evt in events)
            {
                // Details are awaited before the suppression check, so they are loaded even for
                // events that are then skipped.
                var details = await GetDeliverableChangeQuery.LoadSummaryDetailsAsync(grl, evt, cancellationToken);
                // Only instance events can be suppressed. The key pairs the model key with the
                // event's own actor name, not the name from the loaded details.
                if (evt.ModelType == SchedulerModelTypes.Instance &&
                    suppressInstances.Contains((evt.ModelKey, evt.ActorName)))
                {
                    // A suppressed event produces no summary at all, rather than a summary flagged
                    // as already applied.
                    continue;
                }

                // Event identity, type, version and timestamp come from the stored event; display
                // fields come from the loaded details.
                summaries.Add(new SchedulerEventSummaryDto
                {
                    EventId = evt.Id,
                    ModelType = evt.ModelType,
                    ModelKey = evt.ModelKey,
                    ChangeType = evt.ChangeType,
                    VersionMs = evt.Version,
                    ActorName = details.ActorName,
                    Description = details.Description,
                    ChangedAt = evt.CreatedAt.ToUniversalTime().ToString("O"),
                    InviteToken = details.InviteToken,
                    InviteePersonId = details.InviteePersonId,
                    InviteeDisplayName = details.InviteeDisplayName,
                    InviteStatus = details.InviteStatus,
                    PartyLineKey = details.PartyLineKey,
                    CoreModelId = details.CoreModelId,
                    SiteModelId = details.SiteModelId,
                    ParticipantModelId = details.ParticipantModelId,
                    AtherInstanceId = details.AtherInstanceId,
                    AtherInstanceName = details.AtherInstanceName,
                    AtherInstanceModelId = details.AtherInstanceModelId,
                    AudioNetworkConfigurationModelId = details.AudioNetworkConfigurationModelId,
                    ConfigurationNotActive = details.ConfigurationNotActive,
                    SchedulerPortRangeStart = details.SchedulerPortRangeStart,
                    SchedulerPortRangeEnd = details.SchedulerPortRangeEnd,
                    SchedulerEventStartMs = details.SchedulerEventStartMs,
                    DisplayName = details.DisplayName,
                    ResourceNames = details.ResourceNames,
                    AgendaOutputs = details.AgendaOutputs,
                    AgendaInputs = details.AgendaInputs,
                    AgendaVolumeDb = details.AgendaVolumeDb,
                    AgendaEndPolicy = details.AgendaEndPolicy,
                    AgendaHasAudio = details.AgendaHasAudio,
                    AgendaHasCue = details.AgendaHasCue,
                    AgendaHasWatchdog = details.AgendaHasWatchdog,
                    PartyLineRoles = details.PartyLineRoles,
                    ChangeSummary = GetDeliverableChangeQuery.BuildChangeSummary(evt),
                });
            }

            // The list is empty when every event was suppressed or none were passed in.
            return summaries;
        }

        /// <summary>
        /// Expression-bodied, so the version string is rebuilt from AdminVersion.Current on every
        /// read.
        /// </summary>
        private static string LocalAdminVersion => AdminVersion.Current.ToString();
        /// <summary>
        /// Fixed three-second limit, shared by every instance of the controller.
        /// </summary>
        private static readonly TimeSpan CoreCallTimeout = TimeSpan.FromSeconds(3);
    }
}
