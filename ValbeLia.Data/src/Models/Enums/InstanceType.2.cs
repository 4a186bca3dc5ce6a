namespace ValbeLia.Models.Enums;

public enum InstanceType
{
    /// <summary>
    /// Unassigned is -1, so a zeroed value reads as QuameniaCore.
    /// </summary>
    Unassigned = -1,
    QuameniaCore = 0,
    ArcherTd = 1,
    Archer8x8 = 2,
}
