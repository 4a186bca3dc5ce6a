/*
 * Three exposure options, implicitly numbered 0 to 2; NodePort is the default.
 */
namespace ValbeLia.Models;

public enum CoreExposure
{
    NodePort,
    LoadBalancer,
    HostNetwork,
}
