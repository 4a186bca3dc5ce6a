/*
 * Directory kinds: ActiveDirectory (0, the default) or Ldap (1).
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelDirectoryKind
{
    ActiveDirectory,
    Ldap,
}
