using ValbeLia.WebServer.Services;

// Network Report transport types for address rewrites and multicast groups.

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// One compare-and-swap address rewrite the Network Report will propose
/// (get-then-set only when the remote value still equals <c>StaleAddress</c>).
/// </summary>
public class NetworkAddressDto
{
    public ValbeLia.Models.Enums.NetworkAddressFieldKind FieldKind { get; set; }

    /// <summary>The endpoint's owning instance.</summary>
    public long OwnerInstanceId { get; set; }

    /// <summary>
    /// The compare value: the rewrite goes through only while the remote still holds this address.
    /// </summary>
    public string StaleAddress { get; set; } = "";
    public string ReportedAddress { get; set; } = "";

    /// <summary>False for the held configuration's own store,
    /// true for a write to the owner's running instance.</summary>
    public bool SkipAutoSaving { get; set; } = true;
}

/// <summary>
/// One multicast group (or a unicast bind-address note) and every configured
/// member known to use it.
/// </summary>
public class MulticastGroupDto
{
    public string Address { get; set; } = "";

    /// <summary>
    /// False for a unicast receiver's configured bind address.
    /// </summary>
    public bool IsMulticast { get; set; } = true;

    public List<MulticastGroupMemberDto> Members { get; set; } = new();
}

public class MulticastGroupMemberDto
{
    /// <summary>receiver | sender | bind</summary>
    public string Role { get; set; } = "";

    public string InstanceName { get; set; } = "";

    public long InstanceId { get; set; }

    /// <summary>Owning configuration id. Zero when unknown.</summary>
    public long ConfigurationId { get; set; }

    public string EndpointName { get; set; } = "";

    /// <summary>"Input" or "Output".</summary>
    public string EndpointKind { get; set; } = "";

    public long EndpointId { get; set; }
}
