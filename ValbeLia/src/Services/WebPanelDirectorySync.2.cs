using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Which directory sign-in settings apply to one instance, and whether they are switched on.
/// </summary>
public static class WebPanelDirectoryScope
{
    /// <summary>
    /// The desired settings for one instance: its own when intrameshed settings are off and
    /// it keeps a set, otherwise the scope's. Null when neither is found.
    /// </summary>
    public static async Task<IWebPanelDirectorySettings?> Effective(
        AppDbContext context,
        long instanceId,
        long? configurationId,
        bool intrameshOn,
        CancellationToken token = default)
    {
        // Per-instance settings only count when intramesh is off; with it on, the instance always
        // follows its configuration's settings, even if it has its own row.
        if (!intrameshOn)
        {
            var own = await context.WebPanelInstanceDirectory.AsNoTracking()
                .FirstOrDefaultAsync(d => d.AtherInstanceModelId == instanceId, token);
            if (own is not null)
            {
                return own;
            }
        }

        // An instance without a configuration and without settings of its own has no effective
        // settings.
        if (configurationId is not { } id)
        {
            return null;
        }

        return await context.WebPanelDirectory.AsNoTracking()
            .FirstOrDefaultAsync(d => d.AudioNetworkConfigurationModelId == id, token);
    }

    /// <summary>True when these settings switch the directory on with somewhere to reach.</summary>
    public static bool DirectoryOn(IWebPanelDirectorySettings? settings) =>
        settings is { Enabled: true } && !string.IsNullOrWhiteSpace(settings.Host) && !string.IsNullOrWhiteSpace(settings.BaseDn);

    /// <summary>True when the settings switch Microsoft Entra sign-in on.</summary>
    public static bool EntraOn(IWebPanelDirectorySettings? settings) =>
        settings is { EntraEnabled: true } && !string.IsNullOrWhiteSpace(settings.EntraTenantId) && !string.IsNullOrWhiteSpace(settings.EntraClientId);
}

/// <summary>
/// Translates the directory sign-in settings the panel stores into the protobuf message
/// the core runs on.
/// </summary>
public static class WebPanelDirectorySync
{
    /// <summary>
    /// The wire message for one set of settings and its group mappings, payload lists
    /// ordered so the same settings always produce an equal message.
    /// </summary>
    public static DirectoryConfig ToProto(
        IWebPanelDirectorySettings? settings,
        IEnumerable<WebPanelDirectoryGroupModel> groups,
        Func<long, uint> toWireId)
    {
        var config = new DirectoryConfig();
        // No settings yields an all-default message, which reads as disabled, so the core's
        // directory sign-in gets switched off rather than left alone.
        if (settings is null)
        {
            return config;
        }

        config.Enabled = settings.Enabled;
        config.Kind = settings.Kind == WebPanelDirectoryKind.ActiveDirectory ? DirectoryKind.ActiveDirectory : DirectoryKind.OpenLdap;
        config.Domain = settings.Domain.Trim();
        config.Host = settings.Host.Trim();
        // Zero or negative values go out as 0. Casting a negative int straight to uint would wrap
        // to a huge value.
        config.Port = (uint)(settings.Port > 0 ? settings.Port : 0);
        config.Transport = settings.Transport == WebPanelDirectoryTransport.Ldaps ? DirectoryTransport.Ldaps : DirectoryTransport.Starttls;
        // Optional text fields become empty strings, because protobuf string fields reject null.
        config.CaCertificatePem = settings.CaCertificatePem?.Trim() ?? string.Empty;
        config.BaseDn = settings.BaseDn.Trim();
        config.BindFormat = settings.BindFormat?.Trim() ?? string.Empty;
        config.UserFilter = settings.UserFilter?.Trim() ?? string.Empty;
        config.NestedGroups = settings.NestedGroups;
        config.SessionHours = (uint)(settings.SessionHours > 0 ? settings.SessionHours : 0);

        var list = groups.ToList();
        config.GroupRoles.AddRange(Mappings(list.Where(g => g.Source == WebPanelDirectoryGroupSource.Directory), toWireId));

        // The Entra block travels only when there is one to send.
        if (settings.EntraEnabled || !string.IsNullOrWhiteSpace(settings.EntraTenantId) || !string.IsNullOrWhiteSpace(settings.EntraClientId))
        {
            var entra = new EntraConfig
            {
                Enabled = settings.EntraEnabled,
                TenantId = settings.EntraTenantId?.Trim() ?? string.Empty,
                ClientId = settings.EntraClientId?.Trim() ?? string.Empty,
                AuthorityHost = settings.EntraAuthorityHost?.Trim() ?? string.Empty,
                SessionHours = (uint)(settings.EntraSessionHours > 0 ? settings.EntraSessionHours : 0),
            };
            entra.GroupRoles.AddRange(Mappings(list.Where(g => g.Source == WebPanelDirectoryGroupSource.Entra), toWireId));
            config.Entra = entra;
        }

        return config;
    }

    /// <summary>
    /// Merges groups whose names differ only in case or surrounding spaces, and takes the first
    /// spelling as the key. For example "Ops " and "ops" become one mapping with the union of both
    /// role sets, de-duplicated and sorted. Group keys and role ids are ordered so that equal
    /// settings give an equal message.
    /// </summary>
    private static IEnumerable<DirectoryGroupRoles> Mappings(
        IEnumerable<WebPanelDirectoryGroupModel> groups,
        Func<long, uint> toWireId) =>
        groups
            .GroupBy(g => g.GroupName.Trim(), StringComparer.OrdinalIgnoreCase)
            .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
            .Select(g =>
            {
                var mapping = new DirectoryGroupRoles { Group = g.Key };
                mapping.RoleIds.AddRange(g.Select(x => toWireId(x.WebPanelRoleId)).Distinct().OrderBy(x => x));
                return mapping;
            });
}
