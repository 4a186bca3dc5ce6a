/*
 * Directory connection transports: Ldaps (0, the default) or StartTls (1).
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelDirectoryTransport
{
    Ldaps,
    StartTls,
}
