/*
 * Directory server kinds and transports; for transport, None is the zero default.
 */
namespace ValbeLia.Models;

public enum DirectoryServerKind
{
    ActiveDirectory = 0,
    Ldap = 1,
    Entra = 2
}

public enum DirectoryServerTransport
{
    None = 0,
    Ldaps = 1,
    StartTls = 2
}
