/*
 * Certificate origin values; None is zero and therefore the default.
 */
namespace ValbeLia.Models.Enums;

public enum CertificateSource
{
    None,
    External,
    Uploaded,
    Generated,
}
