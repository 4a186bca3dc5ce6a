/*
 * Address family preference: Auto is the zero default, then IPv4 or IPv6.
 */
namespace ValbeLia.Models.Enums;

public enum AddressFamilyPreference
{
    Auto = 0,
    PreferIpv4 = 1,
    PreferIpv6 = 2
}
