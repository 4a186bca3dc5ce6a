/*
 * Certificate origins: None (0) is the default, then External, Uploaded and Generated.
 */
namespace ValbeLia.Models.Enums;

public enum CertificateSource
{
    None = 0,
    External = 1,
    Uploaded = 2,
    Generated = 3
}
