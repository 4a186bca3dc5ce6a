/*
 * Clock reference choices; Auto is zero, so an unset value means Auto.
 */
namespace ValbeLia.Models.Enums;

public enum ClockReference
{
    Auto,
    CommonPtp,
    Independent,
}
