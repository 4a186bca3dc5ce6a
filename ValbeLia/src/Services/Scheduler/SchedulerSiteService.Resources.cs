/*
 * Builds the list of bookable resources for one scheduler site, merging what the site already
 * holds with what its audio network configuration offers. It first loads the held resources, their
 * usage and their group links. Then, when the site has a configuration, it enumerates duplex
 * stream channels, selected audio entities and party lines as candidates, each passed through
 * Describe. Held resources matching no candidate are appended and flagged as missing. Candidates
 * must be complete before the final pass, which reads partner labels from them and attaches group
 * ids, configured partners and automatic partners from the pairing set.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerSiteService
{
    /// <summary>
    /// Returns null only when no site has the given id; a site with no held resources and no
    /// configuration yields an empty resource list.
    /// </summary>
    public async Task<SchedulerSiteResourcesDto?> GetResources(
        long siteId,
        CancellationToken cancellationToken = default)
    {
        var site = await context.SchedulerSite.FirstOrDefaultAsync(
            r => r.Id == siteId,
            cancellationToken);

        if (site is null)
        {
            return null;
        }

        var resources = await context.SchedulerSiteResource.Where(
                r => r.SchedulerSiteModelId == siteId)
            .ToListAsync(cancellationToken);
        // Usage is keyed by held resource id, so Describe can only report usage for candidates
        // that match a held row.
        var usage = await UsageByResource(
            resources.Select(r => r.Id!.Value).ToList(),
            null,
            cancellationToken);

        var allowedIds = resources.Select(r => r.Id!.Value).ToList();
        // Links are limited to this site's held resources, so group ids from other sites never
        // reach the result.
        var links = await context.SchedulerGroupResource
            .Where(m => allowedIds.Contains(m.SchedulerSiteResourceModelId))
            .Select(m => new
            {
                m.SchedulerSiteResourceModelId,
                m.SchedulerGroupModelId
            })
            .ToListAsync(cancellationToken);
        // A lookup returns an empty sequence for an absent key, so the membership read below needs
        // no guard for resources without groups.
        var membersByResource = links.ToLookup(
            m => m.SchedulerSiteResourceModelId,
            m => m.SchedulerGroupModelId);

        var candidates = new List<SchedulerSiteResourceDto>();

        // Without a configuration id this whole block is skipped, so every held resource falls
        // through to the missing-from-configuration pass below.
        if (site.AtherInstanceAudioNetworkConfigurationModelId is { } ancId)
        {
            var duplexStreams = await context.DuplexStream
                .Where(d =>
                    d.AtherInstanceAudioNetworkConfigurationModelId == ancId)
                .OrderBy(d => d.StreamName)
                .ToListAsync(cancellationToken);

            // Session ids of the listed duplex streams, used below to recognise inbound and
            // outbound channels that mirror them.
            var duplexSessions = duplexStreams
                .Select(d => d.SessionId)
                .ToHashSet();

            foreach (var duplex in duplexStreams)
            {
                // Math.Max keeps at least one row per stream: NumberOfChannels 0 still yields
                // channel 0, while 2 yields channels 0 and 1.
                for (var channel = 0;
                     channel <
                     Math.Max(1, duplex.NumberOfChannels);
                     channel++)
                {
                    candidates.Add(Describe(
                        EntityType.DuplexStream,
                        (uint)duplex.SessionId,
                        channel,
                        SchedulerResourceNames.DuplexLabel(
                            duplex,
                            channel),
                        resources,
                        usage));
                }
            }

            // Input and output devices are limited to channel index 0, so each device appears once
            // however many channels it has; ordering by type, session and channel keeps the list
            // stable.
            var siteEntities = await context.AudioEntity
                .Where(e =>
                    e.AtherInstanceAudioNetworkConfigurationModelId == ancId &&
                    (e.EntityType == EntityType.OutboundChannel ||
                     e.EntityType == EntityType.InboundChannel ||
                     e.EntityType == EntityType.AudioFileChannel ||
                     e.EntityType == EntityType.ToneChannel ||
                     e.EntityType == EntityType.SipChannel ||
                     ((e.EntityType == EntityType.InputDevice ||
                       e.EntityType == EntityType.OutputDevice) &&
                      e.ChannelIndex == 0)))
                .OrderBy(e => e.EntityType)
                .ThenBy(e => e.SessionId)
                .ThenBy(e => e.ChannelIndex)
                .ToListAsync(cancellationToken);

            foreach (var entity in siteEntities.Where(entity =>
            {
                var type = entity.EntityType;
                // An inbound/outbound channel whose session is a listed duplex stream mirrors that
                // stream's channels, so it is shown only when a configured resource already points
                // at it; otherwise the duplex channel rows above cover it.
                var duplexMirror =
                    (type == EntityType.InboundChannel ||
                     type == EntityType.OutboundChannel) &&
                    duplexSessions.Contains(entity.SessionId);

                // A channel that is not a mirror is always kept; a mirror is kept only when a held
                // row matches its type, session and channel.
                return !duplexMirror ||
                    resources.Any(r =>
                        r.EntityType == entity.EntityType &&
                        r.SessionId == entity.SessionId &&
                        r.ChannelIndex == entity.ChannelIndex);
            }))
            {
                candidates.Add(Describe(
                    entity.EntityType,
                    entity.SessionId,
                    (int)entity.ChannelIndex,
                    entity.Label,
                    resources,
                    usage));
            }

            var partyLines = await context.PartyLine
                .Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == ancId)
                .OrderBy(p => p.Label)
                .ToListAsync(cancellationToken);

            // Party lines have no session, so their own id serves as the session id with channel
            // 0; held rows must use the same pair to match them.
            foreach (var partyLine in partyLines)
            {
                candidates.Add(Describe(
                    EntityType.PartyLine,
                    (uint)partyLine.Id!.Value,
                    0,
                    partyLine.Label,
                    resources,
                    usage));
            }
        }

        // Held rows that match no candidate on type, session and channel are still listed, so a
        // configuration change cannot silently hide a held resource.
        foreach (var resource in resources.Where(r => !candidates.Any(
                     c => c.EntityType == r.EntityType &&
                          c.SessionId == r.SessionId &&
                          c.ChannelIndex == r.ChannelIndex)))
        {
            // Describe finds this same held row, so the entry is allowed and keeps any label
            // override; the fallback name is used only when no override exists.
            var described = Describe(
                resource.EntityType,
                (uint)resource.SessionId,
                resource.ChannelIndex,
                SchedulerResourceNames.Fallback(
                    resource.EntityType,
                    resource.SessionId,
                    resource.ChannelIndex),
                resources,
                usage);
            described.MissingFromConfiguration = true;
            candidates.Add(described);
        }

        // The pairing set is scoped to the site's configuration, or to an empty scope when the
        // site has none.
        var set = await SchedulerPairing.LoadAsync(
            context,
            site.AtherInstanceAudioNetworkConfigurationModelId is { } scopeId
                ? new[] { scopeId }
                : Array.Empty<long>(),
            cancellationToken);
        foreach (var candidate in candidates)
        {
            // Only held candidates carry an Id, so candidates that are not held always get an
            // empty group list.
            candidate.GroupIds = candidate.Id is { } candidateId
                ? membersByResource[candidateId].ToList()
                : new List<long>();
            var allowed = resources.FirstOrDefault(r => r.Id == candidate.Id);
            if (allowed?.PartnerResourceId is { } partnerId)
            {
                // The partner is matched by Id among the candidates, so a stored partner id that
                // is not listed here leaves both partner fields unset.
                var partner = candidates.FirstOrDefault(c => c.Id == partnerId);
                if (partner is not null)
                {
                    candidate.PartnerResourceId = partnerId;
                    candidate.PartnerLabel = partner.Label;
                }
            }

            // Duplex channels never get automatic partners; only their mirrored inbound/outbound
            // channels and the other types do.
            if (candidate.EntityType != EntityType.DuplexStream)
            {
                // An automatic partner takes the label of the matching listed candidate when there
                // is one, otherwise a fallback name built from its type, session and channel.
                candidate.AutomaticPartners = set
                    .AutomaticPartners(
                        candidate.EntityType,
                        candidate.SessionId,
                        candidate.ChannelIndex,
                        site.AtherInstanceAudioNetworkConfigurationModelId)
                    .Select(p => new SchedulerResourcePartnerDto
                    {
                        Label = candidates.FirstOrDefault(c => c.EntityType == p.EntityType && c.SessionId == p.SessionId && c.ChannelIndex == p.ChannelIndex)?.Label
                            ?? SchedulerResourceNames.Fallback(p.EntityType, p.SessionId, p.ChannelIndex),
                        Source = p.Source.ToString(),
                        PartyLineLabel = p.PartyLineLabel
                    })
                    .ToList();
            }
        }

        return new SchedulerSiteResourcesDto
        {
            SiteId = siteId,
            AtherInstanceAudioNetworkConfigurationModelId =
                site.AtherInstanceAudioNetworkConfigurationModelId,
            Resources = candidates
        };
    }

    /// <summary>
    /// One bookable resource as the site lists it: allowed when the site holds it, with the site's
    /// label over the configuration's and the events that use it.
    /// </summary>
    private static SchedulerSiteResourceDto Describe(
        EntityType entityType,
        uint sessionId,
        int channelIndex,
        string configurationLabel,
        List<SchedulerSiteResourceModel> resources,
        Dictionary<long, List<SchedulerResourceUsageDto>> usage)
    {
        // The held row is matched on type, session and channel together; Allowed, the label
        // override and UsedBy all depend on whether that match succeeds.
        var held = resources.FirstOrDefault(r =>
            r.EntityType == entityType && r.SessionId == sessionId && r.ChannelIndex == channelIndex);
        // UsedBy is empty when the resource is not held or when the usage map has no entry for its
        // id.
        return new SchedulerSiteResourceDto
        {
            Id = held?.Id,
            EntityType = entityType,
            SessionId = sessionId,
            ChannelIndex = channelIndex,
            Label = held?.LabelOverride ?? configurationLabel,
            ConfigurationLabel = configurationLabel,
            Allowed = held != null,
            CanFeed = SchedulerSiteResourceModel.Feeds(entityType),
            CanTake = SchedulerSiteResourceModel.Takes(entityType),
            UsedBy = held?.Id is { } id ? usage.GetValueOrDefault(id, []) : [],
        };
    }
}
