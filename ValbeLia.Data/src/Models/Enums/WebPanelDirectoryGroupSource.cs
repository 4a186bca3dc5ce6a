/*
 * Directory group origins: Ldap (0, the default) or Entra (1).
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelDirectoryGroupSource
{
    Ldap,
    Entra,
}
