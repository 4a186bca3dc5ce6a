/*
 * Holds an instance's discovered host name, IP address and port, and builds an HTTP URI from them.
 */
namespace ValbeLia.WebServer.Models;

public class QuameniaInstanceMdnsDto
{
    public string InstanceName { get; set; } = string.Empty;
    public string HostName { get; set; } = string.Empty;
    public string IpAddress { get; set; } = string.Empty;
    public int Port { get; set; }

    /// <summary>
    /// Yields an empty string when IpAddress is empty, so callers must check for that before
    /// connecting.
    /// </summary>
    public string GrpcUri =>
        string.IsNullOrEmpty(IpAddress) ? "" : $"http://{IpAddress}:{Port}";
}
