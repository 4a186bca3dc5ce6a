/*
 * DTO forms of the protobuf web panel state and certificate origin enums, with the same names and
 * numbers.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public enum WebPanelStateDto
{
    Unknown,
    Disabled,
    Running,
    NoTls,
    Failed,
    Unavailable
}

public enum WebPanelCertificateOriginDto
{
    None,
    WebPanel,
    Core,
    Environment
}
