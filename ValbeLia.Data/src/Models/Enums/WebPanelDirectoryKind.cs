namespace ValbeLia.Models.Enums;

/// <summary>
/// Directory kind, transport and group source choices for web panels, each starting at zero.
/// </summary>
public enum WebPanelDirectoryKind
{
    ActiveDirectory = 0,
    Ldap = 1,
}

public enum WebPanelDirectoryTransport
{
    Ldaps = 0,
    StartTls = 1,
}

public enum WebPanelDirectoryGroupSource
{
    Ldap = 0,
    Entra = 1,
}
