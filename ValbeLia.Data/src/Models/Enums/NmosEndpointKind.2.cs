/*
 * NMOS endpoint kinds: Node (0, the default) or Registry (1).
 */
namespace ValbeLia.Models.Enums;

public enum NmosEndpointKind
{
    Node,
    Registry,
}
