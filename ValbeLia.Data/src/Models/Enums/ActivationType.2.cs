/*
 * Unassigned is fixed at -1, so a zeroed value reads as Talk.
 */
namespace ValbeLia.Models.Enums;

public enum ActivationType
{
    Unassigned = -1,
    Talk = 0,
    Listen = 1,
}
