/*
 * Contract for web panel directory sign-in settings. An LDAP or Active Directory part holds the
 * host, port, transport, an optional CA PEM, base DN, bind format, user filter, nested groups and
 * session hours. A separate Entra part has its own enable flag, tenant, client, authority host and
 * session hours.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

public interface IWebPanelDirectorySettings
{
    bool Enabled { get; set; }
    WebPanelDirectoryKind Kind { get; set; }
    string Domain { get; set; }
    string Host { get; set; }
    int Port { get; set; }
    WebPanelDirectoryTransport Transport { get; set; }
    string? CaCertificatePem { get; set; }
    string BaseDn { get; set; }
    string BindFormat { get; set; }
    string UserFilter { get; set; }
    bool NestedGroups { get; set; }
    int SessionHours { get; set; }
    bool EntraEnabled { get; set; }
    string? EntraTenantId { get; set; }
    string? EntraClientId { get; set; }
    string EntraAuthorityHost { get; set; }
    int EntraSessionHours { get; set; }
}
