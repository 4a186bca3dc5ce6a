/*
 * Three access levels, None, Read and Write, numbered 0 to 2.
 */
namespace ValbeLia.Models;

public enum AccessLevels
{
    None,
    Read,
    Write,
}
