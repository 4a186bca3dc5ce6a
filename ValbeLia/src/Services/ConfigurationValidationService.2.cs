using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services;

/// <summary>
/// Pre-flight validation of an installation <b>configuration</b> (a deployment
/// template pairing N sources with M destinations, each routed to one or more outputs on a junction).
/// </summary>
public sealed partial class ConfigurationValidationService
{
    private sealed record Core(long InstanceId, string InstanceName, long JunctionId, string Name);
    internal sealed record Address(System.Net.IPAddress Ip, int? Prefix, string? Gateway, string? InterfaceName);

    /// <summary>
    /// Address stays as unparsed text, so an invalid IP can still be recorded.
    /// </summary>
    private sealed record MulticastUse(Core Core, string Item, string Address, string? Interface);

    private sealed record KnownInterface(string? Name, System.Net.IPAddress? Ip, bool? MulticastCapable)
    {
        /// <summary>
        /// Falls back to the IP text, then "?" when both are null, so Label is never null.
        /// </summary>
        public string Label => Name ?? Ip?.ToString() ?? "?";
    }

}
