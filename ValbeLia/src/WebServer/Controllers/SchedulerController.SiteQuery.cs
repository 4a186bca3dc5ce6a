/*
 * Builds the read model for scheduler site profiles and adds licensing and core-version details to
 * it. SiteQuery projects each site row into a SchedulerSiteDto, ordered by participant then by
 * name. It fills in the instance and audio-network configuration names, the port range and the
 * allowed resource count. It also sets ConfigurationNotActive when the site's configuration is not
 * the active configuration of any enabled partition. Licensed then runs over the loaded list and
 * sets the two fields the query leaves blank.
 */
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
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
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
            _context.SchedulerSite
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
                                             !_context.Partition.Any(p => p.IsEnabled && p.ActiveConfigurationId == r.AudioNetworkConfiguration.AudioNetworkConfigurationModelId),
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
        /// Read again from AdminVersion.Current on every access, so the text follows whatever that
        /// value holds at the time.
        /// </summary>
        private static string LocalAdminVersion => AdminVersion.Current.ToString();
        /// <summary>
        /// A single static span of three seconds, shared by every controller instance.
        /// </summary>
        private static readonly TimeSpan CoreCallTimeout = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Marks the sites whose core may not run events because event scheduling is not
        /// licensed, and adds each site's core version.
        /// </summary>
        private async Task<List<SchedulerSiteDto>> Licensed(List<SchedulerSiteDto> sites, CancellationToken cancellationToken)
        {
            // The license is checked once per call, not once per site, so every site in the list
            // gets the same answer.
            bool licensed = await LicenseProfileService.EventSchedulingLicensedAsync(_context, cancellationToken);
            foreach (SchedulerSiteDto site in sites)
            {
                // Only sites bound to an instance can be flagged. When scheduling is unlicensed, a
                // site with AtherInstanceModelId 5 gets true, while a site with a null id stays
                // false.
                site.SchedulingNotLicensed = site.AtherInstanceModelId != null && !licensed;
                // Each site's instance id is passed to SchedulerCoreVersions, including null ids,
                // and that helper decides the version to report.
                site.CoreVersion = SchedulerCoreVersions.OfLocalCore(_instanceManager, site.AtherInstanceModelId);
            }
            // The same list that came in is returned, with its elements changed in place rather
            // than copied.
            return sites;
        }
    }
}
