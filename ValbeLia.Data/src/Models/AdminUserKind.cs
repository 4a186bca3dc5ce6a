/*
 * Kinds of admin user account; Local is zero, the default enum value.
 */
namespace ValbeLia.Models;

public enum AdminUserKind
{
    Local = 0,
    Ldap = 1,
    Entra = 2
}
