/*
 * Turns stored directory servers and group-to-role rows into one DirectoryConfig message. ToProto
 * sorts the servers, keeps those passing LdapUsable or EntraUsable, and fills the single-server
 * fields from the first of each kind. When asked, it also lists every usable server.
 * DroppedOnLegacyCore applies the same usability tests to report when more than one server of a
 * kind is usable.
 */
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Shapes the panel's directory configuration into the wire message pushed to the backends, and decides what a
/// directory server is usable as.
/// </summary>
public static class WebPanelDirectorySync
{
    /// <summary>
    /// Usable as LDAP means any enabled panel-user server whose kind is not Entra, with a transport
    /// set and a non-blank host and base DN.
    /// </summary>
    public static bool LdapUsable(DirectoryServerModel server) =>
        server is not null
        && server.Enabled
        && server.UseForPanelUsers
        && server.Kind != DirectoryServerKind.Entra
        && server.Transport != DirectoryServerTransport.None
        && !string.IsNullOrWhiteSpace(server.Host)
        && !string.IsNullOrWhiteSpace(server.BaseDn);

    /// <summary>
    /// AuthorityHost is optional here; only the tenant and client IDs must be non-blank.
    /// </summary>
    public static bool EntraUsable(DirectoryServerModel server) =>
        server is not null
        && server.Enabled
        && server.UseForPanelUsers
        && server.Kind == DirectoryServerKind.Entra
        && !string.IsNullOrWhiteSpace(server.TenantId)
        && !string.IsNullOrWhiteSpace(server.ClientId);

    /// <summary>
    /// The single-server fields always come from the first usable server of each kind. When <paramref name="lists"/>
    /// is set, every usable directory server and EntraID tenant is also added to the message's lists.
    /// </summary>
    public static DirectoryConfig ToProto(
        IEnumerable<DirectoryServerModel> servers,
        IEnumerable<WebPanelDirectoryGroupModel> groups,
        Func<long, uint> toWireId,
        bool lists)
    {
        DirectoryConfig message = new();
        // Sorting by SortOrder, then Id, makes the first usable server of each kind deterministic.
        // All later lists keep this order.
        List<DirectoryServerModel> usable = [.. servers.OrderBy(s => s.SortOrder).ThenBy(s => s.Id)];
        List<DirectoryServerModel> ldap = [.. usable.Where(LdapUsable)];
        List<DirectoryServerModel> entra = [.. usable.Where(EntraUsable)];
        List<WebPanelDirectoryGroupModel> allGroups = [.. groups];

        // Mappings are built once per source, so every LDAP server carries the same group roles,
        // and so does every Entra tenant.
        List<DirectoryGroupRoles> ldapGroups = [.. Mappings(allGroups.Where(g => g.Source == WebPanelDirectoryGroupSource.Ldap), toWireId)];
        List<DirectoryGroupRoles> entraGroups = [.. Mappings(allGroups.Where(g => g.Source == WebPanelDirectoryGroupSource.Entra), toWireId)];

        DirectoryServerModel? ldapServer = ldap.FirstOrDefault();
        if (ldapServer is not null)
        {
            // Enabled is set only when an LDAP server is usable. With only an Entra tenant, it
            // keeps its default.
            message.Enabled = true;
            message.Kind = Kind(ldapServer);
            message.Domain = ldapServer.Domain.Trim();
            message.Host = ldapServer.Host.Trim();
            // A port of zero or less is sent as 0, so -1 becomes 0 and 636 stays 636.
            message.Port = (uint)(ldapServer.Port > 0 ? ldapServer.Port : 0);
            message.Transport = Transport(ldapServer);
            // A null optional text becomes an empty string, and other text is trimmed.
            message.CaCertificatePem = ldapServer.CaCertificatePem?.Trim() ?? string.Empty;
            message.BaseDn = ldapServer.BaseDn.Trim();
            message.BindFormat = ldapServer.BindFormat?.Trim() ?? string.Empty;
            message.UserFilter = ldapServer.UserFilter?.Trim() ?? string.Empty;
            message.NestedGroups = ldapServer.NestedGroups;
            message.SessionHours = (uint)(ldapServer.SessionHours > 0 ? ldapServer.SessionHours : 0);
            // Each message gets its own clones, so no mapping object is shared between repeated
            // fields.
            message.GroupRoles.AddRange(ldapGroups.Select(r => r.Clone()));
        }

        DirectoryServerModel? entraServer = entra.FirstOrDefault();
        if (entraServer is not null)
        {
            message.Entra = Entra(entraServer, entraGroups);
        }

        // The first usable server of each kind appears both in the single-server fields and again
        // as the head of its list.
        if (lists)
        {
            foreach (DirectoryServerModel server in ldap)
            {
                DirectoryServer wire = new()
                {
                    Id = server.Id?.ToString() ?? string.Empty,
                    Name = server.Name
                };
                wire.Kind = Kind(server);
                wire.Domain = server.Domain.Trim();
                wire.Host = server.Host.Trim();
                wire.Port = (uint)(server.Port > 0 ? server.Port : 0);
                wire.Transport = Transport(server);
                wire.CaCertificatePem = server.CaCertificatePem?.Trim() ?? string.Empty;
                wire.BaseDn = server.BaseDn.Trim();
                wire.BindFormat = server.BindFormat?.Trim() ?? string.Empty;
                wire.UserFilter = server.UserFilter?.Trim() ?? string.Empty;
                wire.NestedGroups = server.NestedGroups;
                wire.SessionHours = (uint)(server.SessionHours > 0 ? server.SessionHours : 0);
                wire.GroupRoles.AddRange(ldapGroups.Select(r => r.Clone()));
                message.Servers.Add(wire);
            }

            foreach (DirectoryServerModel server in entra)
            {
                // Each tenant's config is built by the same Entra helper as the single-tenant
                // field.
                message.EntraTenants.Add(new EntraTenant
                {
                    Id = server.Id?.ToString() ?? string.Empty,
                    Name = server.Name,
                    Config = Entra(server, entraGroups)
                });
            }
        }

        return message;
    }

    /// <summary>
    /// True when the set holds more than one usable LDAP server or more than one usable EntraID tenant, which a
    /// backend reading only the single-server fields cannot use.
    /// </summary>
    public static bool DroppedOnLegacyCore(IEnumerable<DirectoryServerModel> servers)
    {
        List<DirectoryServerModel> usable = [.. servers];
        // Only the count matters here, so no sorting is needed. Two usable LDAP servers and one
        // tenant return true.
        return usable.Count(LdapUsable) > 1 || usable.Count(EntraUsable) > 1;
    }

    private static EntraConfig Entra(DirectoryServerModel server, IEnumerable<DirectoryGroupRoles> roles)
    {
        // Enabled is always true because callers pass only servers that passed EntraUsable.
        EntraConfig wire = new()
        {
            Enabled = true,
            TenantId = server.TenantId?.Trim() ?? string.Empty,
            ClientId = server.ClientId?.Trim() ?? string.Empty,
            AuthorityHost = server.AuthorityHost?.Trim() ?? string.Empty,
            SessionHours = (uint)(server.SessionHours > 0 ? server.SessionHours : 0)
        };
        wire.GroupRoles.AddRange(roles.Select(r => r.Clone()));
        return wire;
    }

    /// <summary>
    /// Every kind other than Ldap maps to ActiveDirectory. Entra servers never reach this through
    /// ToProto because LdapUsable excludes them.
    /// </summary>
    private static DirectoryKind Kind(DirectoryServerModel server) =>
        server.Kind == DirectoryServerKind.Ldap ? DirectoryKind.Ldap : DirectoryKind.ActiveDirectory;

    /// <summary>
    /// Only StartTls maps to StartTls, and every other value is sent as Ldaps. None is screened out
    /// earlier by LdapUsable.
    /// </summary>
    private static DirectoryTransport Transport(DirectoryServerModel server) =>
        server.Transport == DirectoryServerTransport.StartTls ? DirectoryTransport.StartTls : DirectoryTransport.Ldaps;

    /// <summary>
    /// One entry per group name, compared without regard to case.
    /// </summary>
    private static IEnumerable<DirectoryGroupRoles> Mappings(
        IEnumerable<WebPanelDirectoryGroupModel> groups,
        Func<long, uint> toWireId)
    {
        // Names are trimmed and grouped case-insensitively, and a group's key is the spelling seen
        // first. For example, "Admins " and "admins" become one entry, "Admins", and their role
        // IDs are merged.
        return groups
            .GroupBy(g => g.GroupName.Trim(), StringComparer.OrdinalIgnoreCase)
            .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
            .Select(g =>
            {
                // The result is lazy, and toWireId runs only when the sequence is enumerated.
                DirectoryGroupRoles mapping = new() { Group = g.Key };
                // Each wire role ID is sent once, in ascending order.
                mapping.RoleIds.AddRange(g
                    .Select(x => toWireId(x.WebPanelRoleId))
                    .Distinct()
                    .OrderBy(x => x));
                return mapping;
            });
    }
}
