/*
 * Enums for version compatibility and for which side, if any, lags.
 */
namespace ValbeLia.Versioning;

public enum VersionCompatibility
{
    Compatible,

    Incompatible,

    Unverified
}

public enum VersionDrift
{
    None,

    CoreBehind,

    CoreAhead
}
