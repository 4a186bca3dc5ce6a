/*
 * Names where a license capacity figure came from; Unknown is the default value.
 */
namespace ValbeLia.Services;

public enum LicenseCapacitySource
{
    Unknown,

    Core,

    AdminAssignedLicense
}
