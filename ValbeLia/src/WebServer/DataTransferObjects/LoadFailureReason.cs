/*
 * Lists why a load failed; None, the default value, means no failure.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public enum LoadFailureReason
{
    None,
    Offline,
    VersionMismatch,
    InsufficientLicenseCapacity,
    LoadFailed,
    LicenseMismatch,
    Mirrors
}
