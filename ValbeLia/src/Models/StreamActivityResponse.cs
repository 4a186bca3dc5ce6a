/*
 * Carries an IP address and port as a mutable value type.
 */
namespace ValbeLia.Models;

public struct StreamActivityResponse
{
    public string IpAddress { get; set; }
    public int Port { get; set; }
}
