namespace ValbeLia.Models.Enums;

/// <summary>
/// NMOS endpoint kinds: Node (0, the default) or Registry (1).
/// </summary>
public enum NmosEndpointKind
{
    Node = 0,
    Registry = 1,
}
