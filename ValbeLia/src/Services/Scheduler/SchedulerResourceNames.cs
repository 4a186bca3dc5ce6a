/*
 * Resolves display names for scheduler site resources in one batch. Of drops duplicate resources
 * and asks ConfigurationNames for labels loaded from the audio network configuration linked to
 * each resource's site. It then picks, per resource, its label override, else that configured
 * label, else generated fallback text. Both sides meet through Key, a composite string of site,
 * entity type, session and channel, so the lookup map and each resource must build it the same
 * way. The single-resource overload runs the batch path with one item.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Scheduler;

public static class SchedulerResourceNames
{
    /// <summary>
    /// Returns a map from resource Id to name, and each resource needs a non-null Id. Duplicates by
    /// Id are dropped first, so the first occurrence decides the name.
    /// </summary>
    public static async Task<Dictionary<long, string>> Of(
        AppDbContext context,
        IEnumerable<SchedulerSiteResourceModel> resources,
        CancellationToken cancellationToken = default)
    {
        var distinctResources = resources.DistinctBy(r => r.Id).ToList();
        var names = new Dictionary<long, string>();

        // An empty input returns before any database query runs.
        if (distinctResources.Count == 0)
        {
            return names;
        }

        var configurationNames = await ConfigurationNames(
            context,
            distinctResources,
            cancellationToken);

        foreach (var resource in distinctResources)
        {
            // A resource with no override whose key is absent from the configuration map gets the
            // Fallback text.
            names[resource.Id!.Value] = resource.LabelOverride
                ?? configurationNames.GetValueOrDefault(Key(resource))
                ?? Fallback(resource);
        }

        return names;
    }

    public static async Task<string> Of(
        AppDbContext context,
        SchedulerSiteResourceModel resource,
        CancellationToken cancellationToken = default)
    {
        var names = await Of(context, [resource], cancellationToken);

        return names[resource.Id!.Value];
    }

    /// <summary>
    /// A stream with zero or one channel shows just the stream name. Otherwise the 0-based index is
    /// shown 1-based, so channel 0 of a two-channel stream named X becomes "X · ch 1".
    /// </summary>
    public static string DuplexLabel(DuplexStreamModel duplex, int channelIndex)
    {
        return duplex.NumberOfChannels <= 1
            ? duplex.StreamName
            : $"{duplex.StreamName} · ch {channelIndex + 1}";
    }

    /// <summary>
    /// Party lines show only the type and session, e.g. "PartyLine 7". Other types append the
    /// channel, e.g. "DuplexStream 7 - 2".
    /// </summary>
    public static string Fallback(EntityType entityType, long sessionId, int channelIndex)
    {
        return entityType == EntityType.PartyLine
            ? $"{entityType} {sessionId}"
            : $"{entityType} {sessionId} - {channelIndex}";
    }

    private static string Fallback(SchedulerSiteResourceModel resource)
    {
        return Fallback(resource.EntityType, resource.SessionId, resource.ChannelIndex);
    }

    private static string Key(SchedulerSiteResourceModel resource)
    {
        return Key(
            resource.SchedulerSiteModelId,
            resource.EntityType,
            resource.SessionId,
            resource.ChannelIndex);
    }

    private static string Key(long siteId, EntityType entityType, long sessionId, long channelIndex)
    {
        var normalizedChannelIndex = entityType == EntityType.PartyLine ? 0L : channelIndex;

        return $"{siteId}|{entityType}|{sessionId}|{normalizedChannelIndex}";
    }

    private static async Task<Dictionary<string, string>> ConfigurationNames(
        AppDbContext context,
        List<SchedulerSiteResourceModel> resources,
        CancellationToken cancellationToken)
    {
        var siteIds = resources
            .Select(r => r.SchedulerSiteModelId)
            .Distinct()
            .ToList();
        // Only sites linked to a configuration are loaded. Resources on other sites get no
        // configured name and fall back in Of.
        var siteConfigurationIds = await context.SchedulerSite
            .Where(s => siteIds.Contains(s.Id!.Value)
                && s.AtherInstanceAudioNetworkConfigurationModelId != null)
            .Select(s => new
            {
                SiteId = s.Id!.Value,
                AncId = s.AtherInstanceAudioNetworkConfigurationModelId!.Value
            })
            .ToListAsync(cancellationToken);

        var configurationIdsBySite = siteConfigurationIds.ToDictionary(s => s.SiteId, s => s.AncId);
        var names = new Dictionary<string, string>();

        // With no linked configuration there is nothing to look up, so the three label queries are
        // skipped.
        if (configurationIdsBySite.Count == 0)
        {
            return names;
        }

        var ancIds = configurationIdsBySite.Values.Distinct().ToList();
        // Session ids are pooled across all sites and non-party-line types, so the queries can
        // return rows for keys no resource asks for. Those extra entries are never looked up.
        var sessionIds = resources
            .Where(r => r.EntityType != EntityType.PartyLine)
            .Select(r => (uint)r.SessionId)
            .Distinct()
            .ToList();
        var audioEntities = sessionIds.Count == 0
            ? []
            : await context.AudioEntity
                .Where(e => ancIds.Contains(e.AtherInstanceAudioNetworkConfigurationModelId)
                    && sessionIds.Contains(e.SessionId))
                .ToListAsync(cancellationToken);
        var partyLineIds = resources
            .Where(r => r.EntityType == EntityType.PartyLine)
            .Select(r => r.SessionId)
            .Distinct()
            .ToList();
        var partyLines = partyLineIds.Count == 0
            ? []
            : await context.PartyLine
                .Where(p => partyLineIds.Contains(p.Id!.Value)
                    && ancIds.Contains(p.AtherInstanceAudioNetworkConfigurationModelId!.Value))
                .ToListAsync(cancellationToken);
        var duplexSessions = resources
            .Where(r => r.EntityType == EntityType.DuplexStream)
            .Select(r => r.SessionId)
            .Distinct()
            .ToList();
        var duplexStreams = duplexSessions.Count == 0
            ? []
            : await context.DuplexStream
                .Where(d => duplexSessions.Contains(d.SessionId)
                    && ancIds.Contains(d.AtherInstanceAudioNetworkConfigurationModelId))
                .ToListAsync(cancellationToken);

        // Labels are added with TryAdd, so for an identical key the first source wins. Duplex
        // stream labels take precedence over audio entity labels, which take precedence over party
        // line labels.
        foreach (var (siteId, ancId) in configurationIdsBySite)
        {
            foreach (var duplex in duplexStreams.Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == ancId))
            {
                // At least channel 0 is added, so a stream reporting zero channels still gets a
                // name.
                for (var channelIndex = 0; channelIndex < Math.Max(1, duplex.NumberOfChannels); channelIndex++)
                {
                    names.TryAdd(
                        Key(siteId, EntityType.DuplexStream, duplex.SessionId, channelIndex),
                        DuplexLabel(duplex, channelIndex));
                }
            }

            foreach (var entity in audioEntities.Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == ancId))
            {
                names.TryAdd(
                    Key(siteId, entity.EntityType, entity.SessionId, entity.ChannelIndex),
                    entity.Label);
            }

            foreach (var partyLine in partyLines.Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == ancId))
            {
                names.TryAdd(Key(siteId, EntityType.PartyLine, partyLine.Id!.Value, 0), partyLine.Label);
            }
        }

        return names;
    }
}
