namespace ValbeLia.Models.Enums;

/// <summary>
/// Unassigned is -1, so a zero-initialised value reads as QuameniaCore.
/// </summary>
public enum InstanceType
{
    Unassigned = -1,
    QuameniaCore = 0,
    ArcherTd = 1,
    Archer8x8 = 2
}
