/*
 * Access levels None, Read and Write, with None as the zero default.
 */
namespace ValbeLia.Models;

public enum AccessLevels
{
    None = 0,
    Read = 1,
    Write = 2
}
