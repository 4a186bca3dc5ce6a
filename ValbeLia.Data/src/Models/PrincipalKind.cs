namespace ValbeLia.Models;

/// <summary>
/// Principal kinds User, Group and ApiKey; User is zero, the default.
/// </summary>
public enum PrincipalKind
{
    User = 0,
    Group = 1,
    ApiKey = 2
}
