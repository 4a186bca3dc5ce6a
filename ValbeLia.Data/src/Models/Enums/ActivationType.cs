/*
 * Unassigned is -1, so a default-initialised value is Talk, not Unassigned.
 */
namespace ValbeLia.Models.Enums;

public enum ActivationType
{
    Unassigned = -1,
    Talk = 0,
    Listen = 1
}
