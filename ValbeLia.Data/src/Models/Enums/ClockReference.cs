/*
 * Clock reference choices, with Auto as zero, the default enum value.
 */
namespace ValbeLia.Models.Enums;

public enum ClockReference
{
    Auto = 0,
    CommonPtp = 1,
    Independent = 2
}
